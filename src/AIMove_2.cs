/*
 * Drives one AI car along an array of waypoint transforms. Each frame while the game is Running,
 * Update calls updateWaypoint. That method picks the next waypoint when a point eight units ahead
 * of the car reaches the steering target, keeps a two-slot look-ahead plan in nextWayPoints,
 * steers toward a point offset sideways from the waypoint, and moves and accelerates the car.
 * FixedUpdate casts front, diagonal and traffic-light rays and runs a player-bus sphere check; the
 * handlers set flags and Time.time deadlines (collisionTime, moveBackTime, turnLeftTime,
 * turnRightTime) that updateWaypoint reads to brake, steer by hand or back up. setWaypoints
 * allocates nextWayPoints, which updateWaypoint reads, and Start expects a "FrontPos" child.
 */
using UnityEngine;
using System.Collections;

public class AIMove_2 : MonoBehaviour  {

    //waypoints
    public Transform[] wayPoints;
    /// <summary>
    /// Read only by placeCar, which turns the car 180 degrees, and by getNextWayPoint, which walks
    /// the indexes downward.
    /// </summary>
    public bool reverse;

    //speed
    public float speed;  //speed calculated
    /// <summary>
    /// Target speed that smoothAccel steers speed toward; changeLane shifts it by 3, adjustSpeed
    /// caps it in tight turns, and getNextWayPoint clamps it to 13..25.
    /// </summary>
    private float realSpeed; //the real speed of the ai
    /// <summary>
    /// Captured once in Start. adjustSpeed writes it back into realSpeed on every frame that is not
    /// a tight turn, so changes from setRealSpeed or changeLane last only until the next
    /// updateWaypoint outside a tight turn.
    /// </summary>
    private float realSpeedBackup;
    /// <summary>
    /// Recomputed before each use in turnToWayPoint and lookAtWayPoint.
    /// </summary>
    private float rotateSpeed = 2f;
    private float turnSpeed = 10f;

    private int currentWayPoint;
    /// <summary>
    /// Two-slot plan: [0] is the waypoint after the current one and [1] the one after that. A slot
    /// equal to currentWayPoint means "nothing planned" and is refilled by updateNextWaypoints.
    /// </summary>
    private int[] nextWayPoints; //plan ahead

    private bool bStop;
    private Vector3 targetLookAtPoint;
    /// <summary>
    /// Deadline: until Time.time passes it, startMoveInTime refuses to restart the car and
    /// getNextWayPoint keeps braking.
    /// </summary>
    private float moveTime;
    /// <summary>
    /// Mostly used as a Time.time deadline during which moveForward, lookAtWayPoint and smoothAccel
    /// hold off; getNextWayPoint also adds deltaTime to it while the car is stuck.
    /// </summary>
    private float collisionTime;
    /// <summary>
    /// Steering target: the current waypoint shifted sideways by the lane distance. Arrival at a
    /// waypoint is judged by the distance to this point, not to the waypoint itself.
    /// </summary>
    private Vector3 rightLane;
    /// <summary>
    /// Seconds left on a traffic light, counted down by updateTrafficLightsCounter; reaching zero
    /// clears trafficLightCollision.
    /// </summary>
    private float trafficLightsCounter;
    private bool collision = false;
    private bool frontCollision = false;
    private bool leftCollision = false;
    private bool rightCollision = false;
    private bool trafficLightCollision = false;
    private bool playerBusCollision = false;
    /// <summary>
    /// While this deadline is in the future the lane offset uses rightLaneDist instead of
    /// leftLaneDist.
    /// </summary>
    private float busLaneTime;
    /// <summary>
    /// Earliest time selectLane may roll for a new lane again.
    /// </summary>
    private float nextBusLaneTime;
    /// <summary>
    /// Earliest time changeLane may act again.
    /// </summary>
    private float laneChangeTime;
    private float wayPointRotateTime;
    private float wayPointStartTime;
    /// <summary>
    /// Radius of the waypoint searches on physics layer 10.
    /// </summary>
    private float wayPointScanDistance = 150f;

    private Transform playerBus;
    private float cloneTime;
    /// <summary>
    /// Set by getNextWayPoint once the staggered start time passes; goNearPlayer does not move a
    /// car before this is true.
    /// </summary>
    private bool started = false;
    private float goNearTime;

    /// <summary>
    /// Deadlines set by the collider handlers; isCollisionRay zeroes both turn timers on every
    /// physics step before the handlers run, so a hand steer lasts only while a handler keeps
    /// renewing it.
    /// </summary>
    private float moveBackTime;
    private float turnRightTime;
    private float turnLeftTime;

    private AICollision_2 aiCol;

    // Use this for initialization
    void Start() {
        // isCollisionRay and checkForPlayerBus read frontPos on every physics step, so the prefab
        // needs this child.
        frontPos = transform.FindChild("FrontPos");
        started = false;
        bStop = false;
        // Order matters: the inspector speed becomes the target before speed is zeroed, so the car
        // starts from rest and accelerates.
        realSpeed = speed;
        realSpeedBackup = realSpeed;
        speed = 0;
        moveTime = 0;
        collisionTime = 0;
        trafficLightsCounter = 0;
        collision = false;
        busLaneTime = 0;
        nextBusLaneTime = 0;
        laneChangeTime = 0;
        wayPointRotateTime = 0;
        // Staggers cars by up to 10 seconds before they start or try to move near the player.
        wayPointStartTime = Time.time + Random.Range(0f, 10f);
        goNearTime = Time.time + Random.Range(0f, 10f);

        wayPointTime = 0f;
        moveBackTime = 0f;
        turnRightTime = 0f;
        turnLeftTime = 0f;
        initPlayerBus();
        // Cached for checkCollision.
        aiCol = transform.GetComponent<AICollision_2>();

    }

   /// <summary>
   /// Precondition: wps must be non-empty, because an empty array gives index 0 and the pose lookup
   /// below fails. Both slots are seeded with the start index so that updateNextWaypoints sees them
   /// as unplanned and fills them. The car then takes the waypoint's pose and is pushed 30 to 150
   /// units back along its forward axis.
   /// </summary>
   public void setWaypoints(Transform[] wps){
        wayPoints = wps;
        // select initial random waypoint
        currentWayPoint = Random.Range(0, wayPoints.Length);        
        //plan ahead waypoints
        nextWayPoints = new int[2];
        nextWayPoints[0] = currentWayPoint;
        nextWayPoints[1] = currentWayPoint;
        updateNextWaypoints();


        transform.position = wayPoints[currentWayPoint].position;
        transform.rotation = wayPoints[currentWayPoint].rotation;
        transform.position -= transform.forward * Random.Range(30f, 150f);
        selectLane();
   }

    /// <summary>
    /// The value lasts only until adjustSpeed next runs, because that method resets realSpeed from
    /// realSpeedBackup or caps it.
    /// </summary>
    public void setRealSpeed(float s)
    {
        realSpeed = s;
    }

    /// <summary>
    /// Sets only the index; the look-ahead slots and the position stay as they are.
    /// </summary>
    public void setCurrentWayPoint(int wp)
    {
        currentWayPoint = wp;
    }

    public void setCloneTime(float cTime)
    {
        cloneTime = cTime;
    }

    /// <summary>
    /// Moves a started car that has drifted 800 or more units from the player bus to a random
    /// waypoint that lies 500 to 1000 units from the bus. Example: the car is 900 away and the
    /// random waypoint is 700 from the bus, so the car jumps there and is backed off 30 to 60
    /// units; if the waypoint were 1200 away, nothing moves and the next try comes within 2
    /// seconds. While the car is not eligible, it rechecks every 0 to 10 seconds.
    /// </summary>
    public void goNearPlayer()
    {
        if (goNearTime > Time.time)
        {
            return;
        }
        // The bus may not exist yet at Start, so the lookup is retried here before giving up for
        // this call.
        if (playerBus == null){
            initPlayerBus();
        }
        if (playerBus == null)
        {
            return;
        }
        if (!started)
        {
            goNearTime = Time.time + Random.Range(0f, 10f);
            return;
        }
        if ((transform.position - playerBus.transform.position).magnitude < 800f)
        {
            goNearTime = Time.time + Random.Range(0f, 10f);

            return;
        }
        int randIndex = Random.Range(0, wayPoints.Length);
        float dist = (wayPoints[randIndex].position - playerBus.position).magnitude;
        if (dist < 1000f && dist > 500f)
        {
            currentWayPoint = randIndex;
            transform.position = wayPoints[currentWayPoint].position;
            transform.rotation = wayPoints[currentWayPoint].rotation;
            transform.position -= transform.forward * Random.Range(30f, 60f);
        }
        goNearTime = Time.time + Random.Range(0f, 2f);
    }

    /// <summary>
    /// Coroutine that spawns four copies of this car (i runs 1 to 4) at its position, lifted to
    /// height 1000. Each copy is named "Clone", given a clone time 30 seconds ahead and the current
    /// waypoint index, and the spawns are 2 seconds apart. If the car is below half its target
    /// speed, it first waits 1 second.
    /// </summary>
    IEnumerator initTrafficDensity()
    {
        // Copies carry the name "Clone", so a copy that runs this coroutine spawns nothing, and
        // spawning cannot cascade.
        if (transform.name == "Clone")
        {
            yield break;
        }
        if (speed < realSpeed * 0.5f)
        {
            yield return new WaitForSeconds(1.0f);
        }
        for (int i = 1; i < 5; i++)
        {
            Transform clone = Instantiate(transform, transform.position, transform.rotation) as Transform;
            clone.position = new Vector3(transform.position.x, 1000f, transform.position.z);
            clone.name = "Clone";
            clone.GetComponent<AIMove>().setCloneTime(Time.time + 30f);
            clone.GetComponent<AIMove>().setCurrentWayPoint(currentWayPoint);
            yield return new WaitForSeconds(1f + Random.Range(1.0f, 1.0f));
        }

    }

    void initPlayerBus(){
        playerBus = GameManager.ins.getBus();
    }

    /// <summary>
    /// Finds a free spawn spot. It first tries the current waypoint, backed off 30 to 60 units, and
    /// casts a 20-unit downward ray through AICollision_2.getClosestColliderCar from 15 units up;
    /// no collider means the spot is free. Otherwise it tests each waypoint in order and takes the
    /// first free one. If none is free, it takes a random waypoint with up to 50 units of
    /// horizontal jitter.
    /// </summary>
    void placeCar()
    {
         bool found = false;
        // select waypoint w/o colliders; one pass, then the fallback below
        if(!found){
            transform.position = wayPoints[currentWayPoint].position;
            transform.rotation = wayPoints[currentWayPoint].rotation;
            transform.position -= transform.forward * Random.Range(30f, 60f);
            Vector3 rayStart = transform.position + new Vector3(0, 15, 0) + transform.forward*-5f;
            Vector3 rayDir = transform.up * -1;
            RaycastHit rhInfo = transform.GetComponent<AICollision_2>().getClosestColliderCar(rayStart, rayDir, 20f);
            if (rhInfo.collider == null)
            {
                found = true;
            }
            if (!found)
            {
                for (int i = 0; i < wayPoints.Length; i++)
                {
                    transform.position = wayPoints[i].position;
                    rayStart = transform.position + new Vector3(0, 15, 0) + transform.forward * 1f;
                    rayDir = transform.up * -1;
                    rhInfo = transform.GetComponent<AICollision_2>().getClosestColliderCar(rayStart, rayDir, 20f);
                    if (rhInfo.collider == null)
                    {
                        found = true;
                        currentWayPoint = i;
                        transform.position = wayPoints[currentWayPoint].position;
                        transform.rotation = wayPoints[currentWayPoint].rotation;
                        transform.position -= transform.forward * Random.Range(30f, 60f);
                        break;
                    }
                }
            }
        }
        if (!found)
        {
            currentWayPoint = Random.Range(0, wayPoints.Length);
            transform.position = wayPoints[currentWayPoint].position + new Vector3(Random.Range(-50f,50f),0, Random.Range(-50f,50f));
            transform.rotation = wayPoints[currentWayPoint].rotation;
            transform.position -= transform.forward * Random.Range(30f, 60f);
            found = true;
        }

        if (reverse)
        {
            transform.eulerAngles += new Vector3(0, 180, 0);
        }
        
        // Parks the car at height 1000; getNextWayPoint lowers it to 0.3 once its start time has
        // passed.
        transform.position = new Vector3(transform.position.x, 1000, transform.position.z);
    }

    public float getRealSpeed(){
        return realSpeed;
    }

    public float getSpeed(){
        return speed;
    }

    /// <summary>
    /// Only raises bStop. getNextWayPoint brakes while the flag is set, and smoothAccel and
    /// startMove clear it.
    /// </summary>
    public void stopSlowly()
    {
        bStop = true;
    }

    /// <summary>
    /// Also trims speed by 20% when it is above 80% of the target. Example: realSpeed 20 and speed
    /// 18 (above 16) gives 14.4.
    /// </summary>
    public void stop()
    {
        bStop = true;
        if (speed > realSpeed * .8f)
        {
            speed *= .8f;
        }
    }

    public void stopAtRedLight()
    {
        bStop = true;
    }

    /// <summary>
    /// Acts only on a stopped car. It resets speed to 0, so the car pulls away from rest through
    /// smoothAccel.
    /// </summary>
    public void startMove()
    {
        if (!bStop)
        {
            return;
        }
        bStop = false;
        speed = 0f;
    }

    /// <summary>
    /// The guard on moveTime keeps a second call from replacing a wait that is still running. The
    /// new deadline makes getNextWayPoint keep braking until it passes, even though bStop is
    /// cleared at once.
    /// </summary>
    public void startMoveInTime(float mt)
    {
        if (!bStop)
        {
            return;
        }
        if (moveTime > Time.time)
        {
            return;
        }
        moveTime = Time.time + mt; //prevent overlapping
        startMove();
    }

    public float getCollisionTime()
    {
        return collisionTime;
    }

    public void setCollisionTime(float ct)
    {
        collisionTime = ct;
    }

    /// <summary>
    /// Steering used by getNextWayPoint. checkNextTurn runs first so the lane choice reflects a
    /// planned turn. The waypoint's own transform is flattened to yaw only. The target lies
    /// laneDist along the waypoint's right axis, and the car's forward is slerped toward it by
    /// deltaTime * 5 of the way each frame. LookAt is then applied and pitch and roll are stripped.
    /// </summary>
    void turnToWayPoint(){
        checkNextTurn();
        wayPoints[currentWayPoint].eulerAngles = new Vector3(
               0,
               wayPoints[currentWayPoint].eulerAngles.y,
               0
        );

        rightLane = wayPoints[currentWayPoint].position;
        float laneDist = CityBlockManager.ins.leftLaneDist;
        if (busLaneTime > Time.time)
        {
            laneDist = CityBlockManager.ins.rightLaneDist;
        }
        rightLane += wayPoints[currentWayPoint].transform.right * laneDist;
        rightLane.y = wayPoints[currentWayPoint].position.y;
      
        targetLookAtPoint = rightLane  - transform.position;
        targetLookAtPoint = new Vector3(targetLookAtPoint.x, transform.position.y, targetLookAtPoint.z);
        targetLookAtPoint.Normalize();
        rotateSpeed = 5;
        Vector3 dir = (rightLane - transform.position);
        dir.Normalize();
        rotateSpeed *= dir.magnitude;
        //rotation
        targetLookAtPoint = Vector3.Slerp(transform.forward, targetLookAtPoint
             , Time.deltaTime * rotateSpeed
             );
        //relocate to starting point
        targetLookAtPoint += transform.position;
        transform.LookAt(targetLookAtPoint);

        transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);

    }


    /// <summary>
    /// A counter of 2 or less is replaced with 28. Example: 1.5 becomes 28, while 10 is kept.
    /// getNextWayPoint uses it to shorten the wait at a light: 15 - counter * 0.5 seconds.
    /// </summary>
    public void setTrafficLightsCounter(float counter)
    {
        trafficLightsCounter = counter;
        if (trafficLightsCounter <= 2f)
        {
            trafficLightsCounter = 28f;
        }
    }

    /// <summary>
    /// Caps speed at 15 and then removes 2% per call, not per second. Example: 22 becomes 15 and
    /// then 14.7. Several handlers can call this in one step, and their cuts compound.
    /// </summary>
    void smoothBrake()
    {
        if (speed > 15)
        {
            speed = 15;
        }
        speed *= 0.98f;
    }

    /// <summary>
    /// Does nothing while colliding or while a collision hold is pending. Otherwise it clears bStop
    /// and moves speed toward realSpeed: it gains 10 units/s per second when below the target and
    /// sheds 100 units/s per second when more than 0.5 above it. Speeds within that 0.5 band above
    /// the target are left alone.
    /// </summary>
    void smoothAccel()
    {
        if (collision)
        {
            return;
        }
        if (collisionTime > Time.time)
        {
            return;
        }
        bStop = false;
        if (speed < realSpeed)
        {
            speed += 10.0f * Time.deltaTime;
        }
        else if (speed > realSpeed + 0.5f)
        {
            speed -= 100.0f * Time.deltaTime;
        }
    }

    void checkCollision()
    {
        //do not check collision if very far
        if (getPlayerBusDistance() > 400f)
        {
            collision = false;
            startMove();
            return;
        }
        collision = aiCol.checkCollision();
    }

    /// <summary>
    /// Uses the second look-ahead waypoint's sideways position in the car's local space. A waypoint
    /// to the right forces the right lane, one to the left forces the left lane, and x exactly 0
    /// changes nothing. updateWaypoint calls this every frame, so while a turn is planned these
    /// deadlines are re-rolled each frame and laneChangeTime keeps moving 60 seconds ahead.
    /// </summary>
    void checkNextTurn(){
        //planned turn
        if (nextWayPoints[1] == currentWayPoint){
            return;
        }
        Transform wp = wayPoints[nextWayPoints[1]];
        Vector3 localPoint = transform.InverseTransformPoint(wp.position);
        //right turn
        if (localPoint.x > 0){
            forceRightLane();
        }
        else if (localPoint.x < 0){
            forceLeftLane();
        }    
    }

    /// <summary>
    /// Right-lane offset for 60 to 120 seconds; random and manual lane changes are blocked
    /// meanwhile.
    /// </summary>
    void forceRightLane(){
        busLaneTime = Time.time + UnityEngine.Random.Range(60f,120f);
        nextBusLaneTime = Time.time + UnityEngine.Random.Range(60f, 120f);
        laneChangeTime = Time.time + 60f;
    }

    /// <summary>
    /// Clearing busLaneTime selects the left-lane offset at once.
    /// </summary>
    void forceLeftLane(){
        busLaneTime = 0;
        nextBusLaneTime = Time.time + UnityEngine.Random.Range(60f,120f);
        laneChangeTime = Time.time + 60f;
    }

    /// <summary>
    /// When a roll is due and the car is at least 30 units from its waypoint, it rolls 0 to 9. A
    /// result of 6 to 9 (4 in 10) moves the car to the right lane for 60 to 120 seconds, and the
    /// next roll comes 60 to 120 seconds later. Near a waypoint it returns without rescheduling, so
    /// the roll is retried on the next frame.
    /// </summary>
    void selectLane()
    {
        if (nextBusLaneTime > Time.time){
            return;
        }

        //near waypoint
        if ((transform.position - wayPoints[currentWayPoint].position).magnitude < 30){
            return;
        }
        int rand = Random.Range(0, 10);
        if (rand > 5)
        {
            busLaneTime = Time.time + UnityEngine.Random.Range(60f, 120f);
        }
        nextBusLaneTime = Time.time + UnityEngine.Random.Range(60f, 120f);
    }

    /// <summary>
    /// Toggles lanes. Leaving the right lane adds 3 to realSpeed; entering it takes 3 away and
    /// lasts only 5 to 10 seconds. Further changes are locked for 5 seconds, and the car must be at
    /// least 10 units from its waypoint. The speed change is later overwritten by adjustSpeed.
    /// </summary>
    public void changeLane()
    {
        if (laneChangeTime > Time.time){
            return;
        }
        //near waypoint
        if ((transform.position-wayPoints[currentWayPoint].position).magnitude < 10){
            return;
        }


        //switch lane
        if (busLaneTime >Time.time){
            busLaneTime = 0;
            nextBusLaneTime = Time.time + UnityEngine.Random.Range(30f, 60f);
            laneChangeTime = Time.time + 5f;
            realSpeed +=3f;
        } else{
            busLaneTime = Time.time + UnityEngine.Random.Range(5f, 10f);
            nextBusLaneTime = Time.time + UnityEngine.Random.Range(30f, 60f);
            laneChangeTime = Time.time + 5f;
            realSpeed-=3f;

        }

    }

    /// <summary>
    /// Retries the bus lookup when it is missing; the distance is taken from the bus's position.
    /// </summary>
    float getPlayerBusDistance(){
        if (playerBus == null){    
            initPlayerBus();
        }
        return (playerBus.position - transform.position).magnitude;
    }

    public float getWayPointStartTime()
    {
        return wayPointStartTime;
    }

    /// <summary>
    /// Driver that steps through waypoints by index, separate from updateWaypoint. Before its start
    /// time the car is held at height 1000, and the start is pushed back 1 second at a time while
    /// the bus is within 1100 units. Once the start time passes, the car drops to 0.3 and counts as
    /// started. After that it handles collisions, braking and acceleration, advances the index on
    /// arrival, steers with turnToWayPoint and moves along the lane with MoveTowards.
    /// </summary>
    void getNextWayPoint(){
        if (wayPoints.Length == 0)
        {
            return;
        }
        if (playerBus == null)
        {
            initPlayerBus();
        }
        //update realspeed if it is too slow
        realSpeed = Mathf.Clamp(realSpeed, 13, 25);
        // A started car more than 1500 units from the bus is frozen in place.
        if (getPlayerBusDistance() > 1500f && started ){
            return;
        }
        if (wayPointStartTime > Time.time && !started)
        {
            transform.position = new Vector3(transform.position.x, 1000, transform.position.z);
            if (getPlayerBusDistance() < 1100)
            {
                wayPointStartTime = Time.time + 1f;
            }
            return;
        }
        if (wayPointStartTime < Time.time && !started)
        {
            transform.position = new Vector3(transform.position.x, .3f, transform.position.z);
            started = true;
        }
        else if(wayPointStartTime > Time.time && started)
        {
            transform.position = new Vector3(transform.position.x, .3f, transform.position.z);
            return;
        }
        
        //spread out
        if(getPlayerBusDistance() > 1500f && started){
            wayPointStartTime = Time.time + Random.Range(0f, 5f);
            return;
        }
        //random change lanes
        selectLane(); 

        //collision lane

        checkCollision();
        // collisionTime grows only while the car is nearly stopped against an obstacle.
        if (speed < 1f && collision)
        {
            collisionTime += Time.deltaTime;
        }
        if (!collision){
            startMove();
        }
        //stopping
        if (bStop){
            smoothBrake(); 
            return;
        }
        if (moveTime > Time.time){
            smoothBrake();
            return;
        }
        if (collision)
        {
            stopSlowly();
            return;
        }
        smoothAccel();
        //select next
        if (Vector3.Distance(rightLane, transform.position) < Time.deltaTime * speed * 1.5f)
        {
            // Arrival means the lane point is closer than 1.5 frames of travel at the current
            // speed. Reverse cars count indexes down and the others count up.
            if (reverse){
                if (wayPoints[currentWayPoint].CompareTag("WaitTrafficLightReverse")){
                    currentWayPoint--;
                    
                    stop();
                    stopSlowly();
                    collisionTime = 0;
                    // A light waypoint stops the car and restarts it after 15 - counter * 0.5
                    // seconds. Example: counter 10 gives 10 seconds and counter 0 gives 15; the
                    // counter is then reset.
                    startMoveInTime(15f - trafficLightsCounter * 0.5f);
                    trafficLightsCounter = 0;
                    return;
                }
                else{
                    currentWayPoint--;
                }

            }else{
                if (wayPoints[currentWayPoint].CompareTag("WaitTrafficLight")){
                    currentWayPoint++;
                    
                    stop();
                    stopSlowly();
                    collisionTime = 0;
                    startMoveInTime(15f - trafficLightsCounter * 0.5f);
                    trafficLightsCounter = 0;
                    return;
                }
                else{
                    currentWayPoint++;
                }
            }

            // Wraps the index at both ends so the route loops.
            if (currentWayPoint == wayPoints.Length){
                currentWayPoint = 0;
            } else if(currentWayPoint == -1){
                currentWayPoint = wayPoints.Length - 1;
            }
        }
        turnToWayPoint();
        // Move our position a step closer to the target.
        float step = speed  * Time.deltaTime; // calculate distance to move
        if (wayPointRotateTime < Time.time){
            transform.position = Vector3.MoveTowards(transform.position, rightLane, step);
            collisionTime = 0f;
        }
        // Pins the car's height to the current waypoint's height.
        transform.position = new Vector3(transform.position.x, wayPoints[currentWayPoint].position.y, transform.position.z);
    }


    void Update()
    {
        // Only the Running state drives the car. Idle zeroes speed, and any other state leaves the
        // car frozen with its speed kept.
        if (GameManager.ins.state == GameManager.State.Running)
        {
            updateWaypoint();
        }
        else if (GameManager.ins.state == GameManager.State.Idle)
        {
            speed = 0;
        }
    }

    Transform frontPos;
    void FixedUpdate(){
        // The collision flag comes from the ray checks each physics step, and the handlers they
        // call also set the steering and back-up timers.
        collision = isCollisionRay(frontPos);      
    }


    /// <summary>
    /// Time spent heading for the current waypoint; it is zeroed on arrival.
    /// </summary>
    float wayPointTime;

    /// <summary>
    /// Per-frame driver. A red light brakes the car and lets it creep forward at the braked speed.
    /// Active hand-turn timers replace normal steering, while backing up adds reverse motion and
    /// lets the frame continue. Otherwise it checks arrival, replans, steers, moves, and adjusts
    /// speed and lane. Precondition: nextWayPoints must exist, which setWaypoints ensures.
    /// </summary>
    void updateWaypoint()
    {
        if (wayPoints.Length == 0)
        {
            return;
        }

        if (playerBus == null)
        {
            initPlayerBus();
        }
        updateTrafficLightsCounter();
        if (trafficLightCollision)
        {
            smoothBrake();
            moveForward();
            return;
        }

        // set to manual mode
        if (turnRightTime > Time.time){
            turnRight();
            moveForward();
            return;
        } 
        if (turnLeftTime > Time.time){
            turnLeft();
            moveForward();
            return;
        }
        if (moveBackTime > Time.time){
            moveBackwards();
        }
        // The clamp fixes step at 200 whatever the speed, so the arrival radius is 200 *
        // deltaTime, about 3.3 units at 60 frames per second.
        float step = speed * 200f;
        step = Mathf.Clamp(step, 200, 200);
        // select next 
        Vector3 loc = transform.position + transform.forward * 8f;
        // Arrival is measured from a point 8 units ahead of the car, so the switch happens
        // slightly before the car reaches the lane point.
        if (Vector3.Distance(rightLane, loc) < Time.deltaTime * step)
        {
            // get random next waypoint
            if (CityBlockManager.ins.AI_randomWaypoints)
            {
                // If no waypoint qualifies, the car brakes and skips this frame; the search is
                // repeated on the next frame.
                if (!selectRandomWaypoint())
                {
                    smoothBrake();
                    return;
                }
                updateNextWaypoints();
                wayPointTime = 0f;
            }
            else
            {
            //reach current point
                currentWayPoint++;
                if (currentWayPoint >= wayPoints.Length){
                    currentWayPoint = 0;
                }
                wayPointTime = 0f;
            }

        }
        // Runs every frame so that slots used up or left behind the car are refilled before
        // checkNextTurn reads slot 1.
        updateNextWaypoints();
        wayPointTime += Time.deltaTime;
        checkNextTurn();
        lookAtWayPoint();
        moveForward();
        selectLane();
        smoothAccel();

        // realSpeed set here is what smoothAccel aims for on the next frame.
        adjustSpeed();
    }


    /// <summary>
    /// Counts down in real seconds. Reaching zero clears the red-light flag and pins the counter at
    /// 0 so it stops counting.
    /// </summary>
    void updateTrafficLightsCounter(){
        if (trafficLightsCounter > 0)
        {
            trafficLightsCounter -= Time.deltaTime;
            if (trafficLightsCounter <= 0)
            {
                trafficLightCollision = false;
                trafficLightsCounter = 0;
            }
        }
    }

    /// <summary>
    /// While a collision hold is pending the car does not move, unless it is at a red light. Height
    /// is pinned to 0.
    /// </summary>
    void moveForward(){
        if (collisionTime > Time.time){
            if (!trafficLightCollision){
                return;
            }
        }
        float step = speed * Time.deltaTime; // calculate distance to move
        transform.position += transform.forward * step;
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
    }

    void moveBackwards(){
        // Fixed reverse speed of 5 units per second, also pinned to height 0.
        float step = 5f * Time.deltaTime; // calculate distance to move
        transform.position -= transform.forward * step;
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);

    }

    void turnLeft(){
        // Hand steering at 30 degrees per second of yaw.
        transform.eulerAngles -= new Vector3(0f, 30f * Time.deltaTime, 0f);

    }

    void turnRight(){
        transform.eulerAngles += new Vector3(0f, 30f * Time.deltaTime, 0f);
    }

    /// <summary>
    /// A tight turn means the waypoint is more than 30 units to either side in the car's local
    /// space. Example: realSpeedBackup 24 gives 12, raised to 13, so realSpeed 20 drops to 13;
    /// outside a tight turn realSpeed returns to 24.
    /// </summary>
    void adjustSpeed(){
        //tight turn     
        if (isTightTurn(transform, wayPoints[currentWayPoint]))
        {
            turnSpeed = realSpeedBackup * 0.5f;
            // Half of realSpeedBackup, kept within 13 to 15, caps realSpeed in a tight turn.
            turnSpeed = Mathf.Clamp(turnSpeed, 13f, 15f);
            realSpeed = Mathf.Clamp(realSpeed, 0, turnSpeed);
        }
        else{
            realSpeed = realSpeedBackup;
        }
    }

    /// <summary>
    /// Steering used by updateWaypoint. It does nothing during collisions, hand turns or a
    /// collision hold, and rightLane then keeps its last value for the arrival test. Unlike
    /// turnToWayPoint, the lane offset is taken along the car's own right axis.
    /// </summary>
    void lookAtWayPoint(){
        if (collision){
            return;
        }
        if (turnRightTime > Time.time || turnLeftTime > Time.time){
            return;
        }   
        if (collisionTime > Time.time) {
            return;
        }
        wayPoints[currentWayPoint].eulerAngles = new Vector3(
               0,
               wayPoints[currentWayPoint].eulerAngles.y,
               0
        );
        rightLane = wayPoints[currentWayPoint].position;
        float laneDist = CityBlockManager.ins.leftLaneDist;
        if (busLaneTime > Time.time)
        {
            laneDist = CityBlockManager.ins.rightLaneDist;
        }
        float extraLateralDist = laneDist;
       
        //go to middle of the lane
        Vector3 fwdLoc = transform.position + transform.forward * 100;
        // True when a point 100 units ahead is farther from the lane point than the car is, which
        // happens when the lane point lies behind or well to the side. If it is also more than 100
        // units away, the offset grows by 17.
        if ((rightLane - fwdLoc).magnitude > (rightLane - transform.position).magnitude)
        {
            if ((rightLane - transform.position).magnitude > 100f)
            {
                extraLateralDist += 17f;
            }
        }
        rightLane += transform.right * extraLateralDist;

        rightLane.y = wayPoints[currentWayPoint].position.y;
        targetLookAtPoint = rightLane  - transform.position;
        targetLookAtPoint = new Vector3(targetLookAtPoint.x, transform.position.y, targetLookAtPoint.z);
        targetLookAtPoint.Normalize();

        // Any waypoint not strictly to the left, including straight ahead, nudges the car right at
        // 1 unit per second.
        if (!isOnTheLeft(transform, wayPoints[currentWayPoint]))
        {
            //keep on the right
            transform.position += transform.right * Time.deltaTime * 1f;
        }
        // Turn rate grows with speed but is clamped to 1..1.7; dir is normalized, so its magnitude
        // is 1 except for a zero vector, where it becomes 0 and stops the turn.
        rotateSpeed = speed * 0.07f;
        rotateSpeed = Mathf.Clamp(rotateSpeed, 1f, 1.7f);
        Vector3 dir = (rightLane - transform.position);
        dir.Normalize();
        rotateSpeed *= dir.magnitude;
        //rotation
        targetLookAtPoint = Vector3.Slerp(transform.forward, targetLookAtPoint
             , Time.deltaTime * rotateSpeed
             );
        //relocate to starting point
        targetLookAtPoint += transform.position;
        transform.LookAt(targetLookAtPoint);

        transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
    }

    /// <summary>
    /// If slot 0 is planned, it is used up: for example, current 4 with slots [7, 9] becomes
    /// current 7 with slots [9, 7], and slot 1 now equals current, so updateNextWaypoints refills
    /// it. Otherwise it searches layer 10 around the car, and the last candidate to pass every
    /// filter wins. Returns false only when nothing is found nearby or no candidate passes.
    /// </summary>
    bool selectRandomWaypoint(){
        //find random near waypoint
        int layerMask = 1 << 10;
        // Sphere detect with future waypoint
        // switch if current waypoint does not have to follow the rule
        if (nextWayPoints[0] != currentWayPoint){
            currentWayPoint = nextWayPoints[0];
            nextWayPoints[0] = nextWayPoints[1];
            nextWayPoints[1] = currentWayPoint;
            return true;
        }
        // Sphere detect for new waypoint
        Collider[] hits = Physics.OverlapSphere(transform.position, wayPointScanDistance, layerMask);
        if (hits.Length == 0){
            return false;
        }
        Collider target = null;
        //find random waypoint not current
        foreach (Collider hit in hits){
            if (wayPoints[currentWayPoint] == hit.gameObject.transform){
                continue;
            }
            //prioritize reachable path
            int rand = Random.Range(0, 5);
            // Each candidate is dropped at random 2 times in 5 (rolls 3 and 4), so repeated
            // searches pick different waypoints.
            if (rand > 2){
                continue;
            }
            if (!isInFront(transform, hit.gameObject.transform)){
                continue;
            }
            if (!isReachable(wayPoints[currentWayPoint], hit.gameObject.transform))
            {
                continue;
            }
            // Candidates closer than 100 units to the current waypoint are skipped.
            if ((wayPoints[currentWayPoint].position - hit.gameObject.transform.position).magnitude < 100f)
            {
                continue;
            }
            target = hit;
        }
        if (target == null){
            return false;
        }
        bool found = false;
        // If the chosen collider's transform is not in wayPoints, the index stays unchanged but
        // true is still returned.
        for (int i = 0; i < wayPoints.Length; i++){
            if (wayPoints[i] == target.gameObject.transform){
                currentWayPoint = i;
                found = true;
            }
            if (found)
            {
                break;
            }
        }
        return true;
    }

    /// <summary>
    /// Slot 0 is filled from the current waypoint before slot 1 is filled from slot 0, because slot
    /// 1 depends on slot 0. Any slot whose waypoint has fallen behind the car is then replaced.
    /// </summary>
    void updateNextWaypoints(){
        if (nextWayPoints[0] == currentWayPoint){
            nextWayPoints[0] = selectNextRandomWaypoint(currentWayPoint);
        }
        if (nextWayPoints[1] == currentWayPoint){
            nextWayPoints[1] = selectNextRandomWaypoint(nextWayPoints[0]);
        }
        // check in front
        if (!isInFront(transform, wayPoints[nextWayPoints[0]])){
            nextWayPoints[0] = selectNextRandomWaypoint(currentWayPoint);
        }
        if (!isInFront(transform, wayPoints[nextWayPoints[1]])){
            nextWayPoints[1] = selectNextRandomWaypoint(nextWayPoints[0]);
        }
    }

    /// <summary>
    /// Same filters as selectRandomWaypoint, but the search is centred on wayPoints[current] and a
    /// further filter is applied. On failure it returns the currentWayPoint field rather than the
    /// argument, and that value marks the slot as unplanned.
    /// </summary>
    int selectNextRandomWaypoint(int current){
        int layerMask = 1 << 10;
        // Sphere detect for new waypoint
        Collider[] hits = Physics.OverlapSphere(wayPoints[current].position, wayPointScanDistance, layerMask);
        if (hits.Length == 0)
        {
            return currentWayPoint;
        }
        Collider target = null;
        //find random waypoint not current
        foreach (Collider hit in hits)
        {
            if (wayPoints[current] == hit.gameObject.transform)
            {
                continue;
            }
            //prioritize reachable path
            int rand = Random.Range(0, 5);
            if (rand > 2)
            {
                continue;
            }
            if (!isInFront(transform, hit.gameObject.transform))
            {
                continue;
            }
            if (!isReachable(wayPoints[current], hit.gameObject.transform)){
                continue;
            }
            if ((wayPoints[current].position - hit.gameObject.transform.position).magnitude < 100f)
            {
                continue;
            }
            //easier to reach
            if ((transform.position - wayPoints[current].position).magnitude >=
                (transform.position - hit.gameObject.transform.position).magnitude)
            {
                // A candidate is kept only when it is farther from the car than the origin
                // waypoint, so the plan moves onward.
                continue;
            }
            target = hit;
        }
        if (target == null)
        {
            return currentWayPoint;
        }

        // Stays currentWayPoint when the target transform is not in the array.
        int ret = currentWayPoint;
        bool found = false;
        for (int i = 0; i < wayPoints.Length; i++){
            if (wayPoints[i] == target.gameObject.transform){
                ret = i;                
                found = true;
            }
            if (found)
            {
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Casts up to 1000 units from self toward other on layers 10 and 11. Only a first hit tagged
    /// BlockCollider makes the path unreachable; no hit, or a first hit on something else, counts
    /// as reachable.
    /// </summary>
    bool isReachable(Transform self, Transform other){
        int layerMask = (1 << 10) | (1 << 11);
        Vector3 wayDir = (other.position - self.position).normalized;
        RaycastHit hit;
        if (Physics.Raycast(self.position, wayDir, out hit, 1000f, layerMask)){
            if (hit.collider.gameObject.CompareTag("BlockCollider")){
                return false;
            }
        }
        return true;

    }

    bool isInFront(Transform self, Transform other){
        // Positive local z means other is ahead of self.
        return self.InverseTransformPoint(other.position).z > 0;
    }

    bool isOnTheLeft(Transform self, Transform other){
        return self.InverseTransformPoint(other.position).x < 0;
    }

    bool isOnTheRight(Transform self, Transform other){
        return self.InverseTransformPoint(other.position).x > 0;
    }

    bool isLeftTurn(Transform self, Transform other)
    {
        // The 30-unit sideways thresholds match isTightTurn.
        return self.InverseTransformPoint(other.position).x < -30f;
    }

    bool isRightTurn(Transform self, Transform other)
    {
        return self.InverseTransformPoint(other.position).x > 30f;
    }

    bool isTightTurn(Transform self, Transform other)
    {
        Vector3 pos = self.InverseTransformPoint(other.position);
        return pos.x > 30f || pos.x < -30f;
    }

    float getAngleDiff(Transform self, Transform other){
        // Raw difference of yaw angles in degrees, with no wrap-around: 10 and 350 give 340. The
        // callers treat a value above 150 as facing the opposite way.
        return Mathf.Abs(self.eulerAngles.y - other.eulerAngles.y);
    }

    float getAngle(Vector3 selfPos, Vector3 otherPos, Vector3 selfForward){
        Vector3 targetDir = otherPos - selfPos;
        // Unsigned angle, 0 to 180 degrees.
        return Vector3.Angle(targetDir, selfForward);
    }
    int getWaypointIndex(Transform wp){
        for (int i = 0; i < wayPoints.Length; i++){
            if (wayPoints[i] == wp){
                return i;
            }
        }

        // Returns -1 when the transform is not in wayPoints.
        return -1;
    }
    float getWaypointDistance(Transform self, Transform wp){
        return (wp.position - self.position).magnitude;
    }
    float getDistance(Transform self, Transform other){

        return (other.position - self.position).magnitude;
    }



    /// <summary>
    /// No hit clears the flag. Any hit brakes, and a hit farther than 9 units clears the flag.
    /// Within 9 units the car stops dead, so the speed test that follows always passes.
    /// </summary>
    void handleFrontCollider(RaycastHit front, RaycastHit left, RaycastHit right){
        if (front.collider == null)
        {
            frontCollision = false;
            return;

        }
        smoothBrake();
        if (front.distance > 9f)
        {
            frontCollision = false;
            return;
        }
        frontCollision = true;
        speed = 0f;
        // block is in front
        if (front.distance < 8 && speed < 0.5f)
        {
            // A hit within 8 units backs the car up for 2 seconds and holds movement for 5.
            moveBackTime = Time.time + 2f;
            collisionTime = Time.time + 5f;
        }
        else if (left.collider == null && right.collider == null &&
            getAngleDiff(transform, front.collider.gameObject.transform) > 150f && speed < 1f)
        {
            // Between 8 and 9 units, with both sides clear and an obstacle facing roughly the
            // other way, a car at greater world x than the obstacle turns left while backing up.
            if (transform.position.x > front.collider.gameObject.transform.position.x)
            {
                turnLeftTime = Time.time + 2f;
                turnRightTime = 0;
                moveBackTime = Time.time + 2f;
                collisionTime = Time.time + 5f;
             }
        }
    }

    /// <summary>
    /// No hit clears the flag. At a red light it returns with the flag unchanged. Any hit brakes,
    /// and one farther than 9.5 units clears the flag. Otherwise the car steers left for 2 seconds
    /// with speed raised to at least 7, when front and left are clear, when the front is clear and
    /// the left hit is farther than the right, or when the front is blocked and the left is clear.
    /// </summary>
    void handleRightCollider(RaycastHit front, RaycastHit left, RaycastHit right)
    {
        if (right.collider == null)
        {
            rightCollision = false;
            return;
        }
        if (trafficLightCollision)
        {
            return;
        }
        smoothBrake();
        if (right.distance > 9.5f)
        {
            rightCollision = false;
            return;
        }
        rightCollision = true;

        if (front.collider == null && left.collider == null)
        {
            turnLeftTime = Time.time + 2f;
            turnRightTime = 0f;
            collisionTime = 5;
            if (speed < 7f)
            {
                speed = 7f;
            }
        }
        else if (front.collider == null && left.collider != null)
        {
            if (left.distance > right.distance)
            {
                turnLeftTime = Time.time + 2f;
                turnRightTime = 0f;
                collisionTime = 5;
                if (speed < 7f)
                {
                    speed = 7f;
                }
            }
        }
        else if (front.collider != null && left.collider == null)
        {
            turnLeftTime = Time.time + 2f;
            turnRightTime = 0;
            collisionTime = 5;
            if (speed < 7f)
            {
                speed = 7f;
            }
        }
        // block is in right
        if (right.distance < 5 && speed < 0.5f)
        {
            // Because the turn branches raise speed to 7, this back-up happens only when none of
            // them ran and the hit is within 5 units.
            moveBackTime = Time.time + 2f;
            collisionTime = Time.time + 5f;
        }
    }

    /// <summary>
    /// Mirror of handleRightCollider: a hit on the left steers the car right. It runs before
    /// handleRightCollider, so when both set timers, the right-side handler runs last and its
    /// choice wins.
    /// </summary>
    void handleLeftCollider(RaycastHit front, RaycastHit left, RaycastHit right)
    {
        if (left.collider == null)
        {
            leftCollision = false;
            return;
        }

        if (trafficLightCollision)
        {
            return;
        }
        smoothBrake();
        if (left.distance > 9.5f)
        {
            leftCollision = false;
            return;
        }
        leftCollision = true;

        
        if (front.collider == null && right.collider == null)
        {
            turnRightTime = Time.time + 2f;
            turnLeftTime = 0f;
            collisionTime = 5;
            if (speed < 7f)
            {
                speed = 7f;
            }
        }
        else if (front.collider == null && right.collider != null)
        {
            if (right.distance > left.distance)
            {
                turnRightTime = Time.time + 2f;
                turnLeftTime = 0f;
                collisionTime = 5;
                if (speed < 7f)
                {
                    speed = 7f;
                }
            }
        }
        else if (front.collider != null && right.collider == null)
        {
            turnRightTime = Time.time + 2f;
            turnLeftTime = 0;
            collisionTime = 5;
           
            if (speed < 7f)
            {
                speed = 7f;
            }
        }


        //block is in left
        if (left.distance < 5 && speed < 0.5f)
        {
            // Reached only when no turn branch raised the speed and the hit is within 5 units.
            moveBackTime = Time.time + 2f;
            collisionTime = Time.time + 5f;
        }
    }

    /// <summary>
    /// The front ray (30 units) starts 5 units behind and 2 above self. The right diagonal starts
    /// from self and the left diagonal from frontPos, each 18 units long; self is frontPos when
    /// called from FixedUpdate. Turn timers are cleared and the handlers rerun each step, then the
    /// player-bus and traffic-light checks run. The result is true if any of the five flags is set.
    /// </summary>
    bool isCollisionRay(Transform self)
    {

        Vector3 rayStart = self.position + new Vector3(0, 2, 0) + self.forward * -5;
        Vector3 rayDir = self.forward;
        RaycastHit frontHit = getClosestCollider(rayStart, rayDir, 30);
        Debug.DrawRay(rayStart, rayDir * 30f, Color.green);

        rayStart = self.position + new Vector3(0, 2, 0) + self.forward * -1;
        rayDir = self.forward + transform.right * .7f;
        RaycastHit rightHit = getClosestCollider(rayStart, rayDir, 18);
        Debug.DrawRay(rayStart, rayDir * 18f, Color.green);

        rayStart = frontPos.position + new Vector3(0, 2, 0) + frontPos.forward * -1;
        rayDir = frontPos.forward + frontPos.right * (-.7f);
        RaycastHit leftHit = getClosestCollider(rayStart, rayDir, 18);
        Debug.DrawRay(rayStart, rayDir * 18f, Color.green);

        turnLeftTime = 0f;
        turnRightTime = 0f;
        handleFrontCollider(frontHit, leftHit, rightHit);
        handleLeftCollider(frontHit, leftHit, rightHit);
        handleRightCollider(frontHit, leftHit, rightHit);
        checkForPlayerBus();

        //trafficlights
        rayStart = frontPos.position + new Vector3(0, 2, 0) + frontPos.forward * -1;
        rayDir = frontPos.forward;
        checkTrafficLight(rayStart, rayDir, 30f);

        
        //other vehicles
        if (frontCollision || leftCollision || rightCollision || trafficLightCollision || playerBusCollision)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The ray runs on layer 13, and the flag is cleared first so a light counts only while the ray
    /// still hits it. A LightViolation hit whose "Front" child differs in yaw from the car by more
    /// than 150 degrees counts as a light facing the car. If it is red the car stops; otherwise the
    /// light's counter is copied, with values of 2 or less becoming 28. Returns a default hit when
    /// nothing is struck.
    /// </summary>
    RaycastHit checkTrafficLight(Vector3 rayStart, Vector3 rayDir, float rayDist){
        int layerMask = 1 << 13;
        trafficLightCollision = false;

        RaycastHit rhInfo = new RaycastHit();
        if (Physics.Raycast(rayStart, rayDir, out rhInfo, rayDist, layerMask)){
            if (rhInfo.collider.gameObject.CompareTag("LightViolation")){
                Transform rcFront = rhInfo.collider.gameObject.transform.FindChild("Front");
                float angle = getAngleDiff(rcFront, transform);
                //should face acutally
                if (angle > 150){
                    if (rhInfo.collider.gameObject.transform.parent.GetComponent<TrafficLightsEU>().lightStatusRed()){
                        stopSlowly();
                        trafficLightCollision = true;
                    }
                    else{
                        setTrafficLightsCounter(rhInfo.collider.gameObject.transform.parent.GetComponent<TrafficLightsEU>().getTrafficLightsCounter());
                    }
                }
            }
        }

        return rhInfo;

    }


    /// <summary>
    /// Tests a 4-unit sphere 5 units ahead of frontPos and 2 up. Colliders are matched by the
    /// PlayerBus tag, and each match brakes the car and holds it for 5 seconds.
    /// </summary>
    void checkForPlayerBus(){
        int layerMask = 1 << 8; // layer player

        playerBusCollision = false;
        Vector3 center = frontPos.position + new Vector3(0, 2, 0) + frontPos.forward * 5;
        Collider[] col = Physics.OverlapSphere(center, 4f);
        for (int k = 0; k < col.Length; k++){
            if (col[k].gameObject.CompareTag("PlayerBus")){
                playerBusCollision = true;
                smoothBrake();
                collisionTime = Time.time + 5f;
            }

        }
    }

    /// <summary>
    /// Tests the player layer (8) and the collider layer (12); adding the two distinct bits equals
    /// OR-ing them. On a miss the default RaycastHit has a null collider, which is what the callers
    /// test.
    /// </summary>
    public RaycastHit getClosestCollider(Vector3 rayStart, Vector3 rayDir, float rayDist){
        int layerMask = 1 << 8; // layer player
        layerMask += 1 << 12; // layer collider
        RaycastHit rhInfo = new RaycastHit();
        if (Physics.Raycast(rayStart, rayDir, out rhInfo, rayDist, layerMask)){
            return rhInfo;
        }

        return rhInfo;
    }

    /// <summary>
    /// Finds the nearest collider within 15 units on layers 8 and 12 that is in front of self,
    /// skipping self and its parent, so self must have a parent. A target 1 to 7 units to the right
    /// makes the car yaw left at 50 degrees per second and push forward 15 units per second; one 1
    /// to 7 units to the left makes it yaw right. Returns true whenever a target exists, even
    /// outside those bands.
    /// </summary>
    bool isCollisionSphere(Transform self)
    {
        int layerMask = 1 << 8; // layer player
        layerMask += 1 << 12; // layer collider
        Collider[] hits = Physics.OverlapSphere(self.position, 15f, layerMask);
        if (hits.Length == 0)
        {
            return false;
        }
        Transform target = null;
        Transform cur = null;
        foreach (Collider hit in hits)
        {
            cur = hit.gameObject.transform;
            if (cur == null)
            {
                continue;
            }
            //ignore self and parent
            if (cur.gameObject == self.gameObject || cur.gameObject == self.parent.gameObject)
            {
                continue;
            }
            if (!isInFront(self, cur))
            {
                continue;
            }
            if (target == null)
            {
                target = cur;
            }
            else
            {
                if (getDistance(self, cur) < getDistance(self, target))
                {
                    target = cur;
                }
            }
        }
        if (target == null)
        {
            return false;
        }
        Vector3 locPoint = self.InverseTransformPoint(target.position);
        if (locPoint.x > 1f && locPoint.x < 7f){
            //turn left
            transform.eulerAngles -= new Vector3(0f, 50f * Time.deltaTime, 0f);
            transform.position += transform.forward * Time.deltaTime * 15f;
            return true;
        }
        else if (locPoint.x <= -1f && locPoint.x >-7f){
            //turn right
            transform.eulerAngles += new Vector3(0f, 50f * Time.deltaTime, 0f);
            transform.position += transform.forward * Time.deltaTime * 15f;
            return true;
        }
        return true;
        
    }
}
