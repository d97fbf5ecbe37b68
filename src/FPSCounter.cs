/*
 * Shows the mean of per-frame rates, timeScale / deltaTime, over each updateInterval with two
 * decimals; 25 frames of 0.02 s at timeScale 1 each add 50, giving "50.00".
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour {
    
    public float updateInterval = 0.5f;
    private float accum;   
    private int frames;
    private float timeleft;

    private Text text;
    
    void Start()
    {
    	text = GetComponent<Text>();
    	
        timeleft = updateInterval;
    }
    
    void Update()
    {

        
        timeleft -= Time.deltaTime;
        
        accum += Time.timeScale / Time.deltaTime;
        
        ++frames;
        
        if( timeleft <= 0.0f )
        {
            text.text = ""+(accum / frames).ToString("f2");
            
            timeleft = updateInterval;
            accum     = 0.0f;
            frames = 0;
        }
    }
}
