/*
 * Drives an AI car around a looped array of waypoint Transforms, forward through the array or,
 * with reverse set, backward. Start hides the car at y=1000 behind a waypoint. Each Update while
 * the GameManager is Running calls nextWayPoint. That method shows the car after a random delay,
 * halts it when the player bus is far, picks a lane and runs the AICollision check. It then
 * brakes, waits or accelerates and steers toward a lane point beside the current waypoint. Public
 * methods such as stop, startMoveInTime, changeLane, setTrafficLightsCounter and goNearPlayer
 * change the same flags and timers that nextWayPoint reads each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AIMove : MonoBehaviour
{
	public Transform[] wayPoints;
	public bool reverse;
	/// <summary>
	/// Inspector base speed; Start copies it into realSpeed and from then on this field holds the
	/// current speed, starting at zero.
	/// </summary>
	public float speed;
	/// <summary>
	/// Cruise speed, 1.8 times the inspector speed; smoothAccel climbs toward it and stop compares
	/// against 70% of it.
	/// </summary>
	private float realSpeed;
	private int currentWayPoint;
	/// <summary>
	/// While true nextWayPoint brakes instead of driving; it is cleared on every running frame in
	/// which no collision is reported.
	/// </summary>
	private bool bStop = false;

	private Vector3 targetLookAtPoint;
	private float turnSpeed = 2;

	private float moveTime = 0.0f;
	private float collisionTime = 0.0f;
	/// <summary>
	/// Steering target: the current waypoint shifted along its right axis by 3 units, or by 9.5
	/// while busLaneTime lies in the future.
	/// </summary>
	private Vector3 rightLane;
	private float trafficLightsCounter = 0f;
	private bool collision = false;
	/// <summary>
	/// busLaneTime selects the outer lane while in the future; nextBusLaneTime gates selectLane and
	/// laneChangeTime gates changeLane.
	/// </summary>
	private float busLaneTime = 0;
	private float nextBusLaneTime = 0;
	private float laneChangeTime = 0;
	private float wayPointRotateTime = 0;

	/// <summary>
	/// Before started, this delays the car's first appearance; after started, a future value keeps
	/// it halted at road height.
	/// </summary>
	private float wayPointStartTime = 0;
	private Transform playerBus;

	private AICollision aiCol;
	private float cloneTime = 0f;

	private bool started = false;
	private float goNearTime = 0f;

	void Start ()
	{
		started = false;
		bStop = false;
		realSpeed = speed * 1.8f;
		speed = 0;
		initPlayerBus ();
		currentWayPoint = Random.Range (0, wayPoints.Length);
		placeCar ();
		moveTime = 0;
		collisionTime = 0;
		trafficLightsCounter = 0f;
		collision = false;
		busLaneTime = 0f;
		nextBusLaneTime = 0f;
		laneChangeTime = 0f;
		wayPointRotateTime = 0f;
		// Staggers each car's appearance and first goNearPlayer attempt by a random 0 to 10
		// seconds.
		wayPointStartTime = Time.time + Random.Range (0, 10.0f);
		goNearTime = Time.time + Random.Range (0, 10.0f);
		selectLane ();
		aiCol = GetComponent<AICollision> ();
	}


	/// <summary>
	/// Takes a new path and moves the car 30 to 60 units behind a random waypoint on it, facing
	/// along that waypoint.
	/// </summary>
	public void setWaypoints(Transform[] wps)
	{
		wayPoints = wps;
		currentWayPoint = Random.Range (0, wayPoints.Length);
		this.gameObject.transform.position = wayPoints[currentWayPoint].position;
		this.gameObject.transform.rotation = wayPoints[currentWayPoint].rotation;
		this.transform.position -= transform.forward * Random.Range(30.0f, 60.0f);
	}

	public void setCurrentWayPoint(int wp)
	{
		currentWayPoint = wp;
	
	}

	public void setCloneTime(float cTime)
	{
		cloneTime = cTime;
	}

	/// <summary>
	/// Teleports a started car that is at least 800 units from the bus to a random waypoint lying
	/// 500 to 1000 units from the bus. A miss retries after 0 to 2 seconds and a car already near
	/// the bus waits 0 to 10.
	/// </summary>
	public void goNearPlayer()
	{
		if (goNearTime > Time.time) {
			return;
		}

		if (playerBus == null) {
			initPlayerBus ();
		}

		if (playerBus == null) {
			return;
		}
		if (!started) {
			goNearTime = Time.time + Random.Range (0, 10.0f);
			return;
		}

		if ((this.transform.position - playerBus.transform.position).magnitude < 800.0f) {
			goNearTime = Time.time + Random.Range (0, 10.0f);
			return;
		}

		int rand = Random.Range (0, wayPoints.Length);
		float dist = (wayPoints [rand].position - playerBus.position).magnitude;
		if (dist < 1000.0f && dist > 500) {
			currentWayPoint = rand;
			this.gameObject.transform.position = wayPoints[currentWayPoint].position;
			this.gameObject.transform.rotation = wayPoints[currentWayPoint].rotation;
			this.transform.position -= transform.forward * Random.Range(30.0f, 60.0f);

		}
		goNearTime = Time.time + Random.Range (0, 2.0f);
	}

	/// <summary>
	/// Spawns four copies of a car not named "Clone", each lifted to y=1000 and given this car's
	/// waypoint index. The "Clone" name keeps copies from spawning copies.
	/// </summary>
	IEnumerator initTrafficDensity()
	{
		if (this.transform.name == "Clone") {
			yield break;
		}
		if (speed < realSpeed * 0.5f) {
			yield return new WaitForSeconds (1);
		}
		for (int i = 1; i < 5; i++) {
			Transform clone = Instantiate (this.gameObject.transform, this.transform.position, this.gameObject.transform.rotation) as Transform;
			clone.position = new Vector3 (this.gameObject.transform.position.x, 1000, this.gameObject.transform.position.z);
			clone.name = "Clone";
			clone.GetComponent<AIMove> ().setCloneTime (Time.time + 30.0f);
			clone.GetComponent<AIMove> ().setCurrentWayPoint (currentWayPoint);
			// Random.Range with equal bounds returns that bound, so each wait is 2 seconds.
			yield return new WaitForSeconds (1 + Random.Range (1.0f, 1.0f));
		}
	}

	private void initPlayerBus()
	{
		playerBus = GameManager.ins.getBus ();
	}

	/// <summary>
	/// Puts the car behind its current waypoint if a downward probe finds no car there. Otherwise
	/// it tries each waypoint in turn, and finally falls back to a random waypoint with up to 50
	/// units of sideways scatter.
	/// </summary>
	private void placeCar()
	{
		bool good = false;
		// One pass: with every waypoint occupied the fallback below places the car near a random one.
		if (!good) {
			this.gameObject.transform.position = wayPoints[currentWayPoint].position;
			this.gameObject.transform.rotation = wayPoints[currentWayPoint].rotation;
			this.transform.position -= transform.forward * Random.Range(30.0f, 60.0f);
			// Probe starts 15 units up and 5 behind the spot and casts 20 units down, so only a
			// car overlapping the spot is found.
			Vector3 origin = this.gameObject.transform.position + new Vector3(0,15,0) + transform.forward * -5.0f;
			Vector3 direction = transform.up * -1;
			RaycastHit hit = GetComponent<AICollision>().getClosestColliderCar(origin, direction, 20);
			if (hit.collider == null) {
				good = true;
			}
			if (!good) {
				for (int i = 0; i < wayPoints.Length; i++) {
					this.gameObject.transform.position = wayPoints [i].position;
				
					 origin = this.gameObject.transform.position + new Vector3(0,15,0) + transform.forward * 1.0f;
					 direction = transform.up * -1;
					 hit = GetComponent<AICollision>().getClosestColliderCar(origin, direction, 20);
					if (hit.collider == null) {
						good = true;
						currentWayPoint = i;
						this.gameObject.transform.position = wayPoints[currentWayPoint].position;
						this.gameObject.transform.rotation = wayPoints[currentWayPoint].rotation;
						this.transform.position -= transform.forward * Random.Range(30.0f, 60.0f);
						break;
					}
				}
			}

		}

		if (!good) {
			currentWayPoint = Random.Range (0, wayPoints.Length);
			this.gameObject.transform.position = wayPoints[currentWayPoint].position + new Vector3(Random.Range(-50.0f,50.0f), 0 ,Random.Range(-50.0f,50.0f)) ;
			this.gameObject.transform.rotation = wayPoints[currentWayPoint].rotation;
			this.transform.position -= transform.forward * Random.Range(30.0f, 60.0f);
			good = true;
		}

		if (reverse) {
			this.gameObject.transform.eulerAngles +=  new Vector3(0,180,0);
		}
		// Parks the car out of view at y=1000; nextWayPoint lowers it to 0.3 once
		// wayPointStartTime passes.
		this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, 1000, this.gameObject.transform.position.z);
	}

	public float getRealSpeed()
	{
		return this.realSpeed;
	}

	public float getSpeed()
	{
		return this.speed;
	}

	public void stopSlowly() {
		bStop = true;
	}

	/// <summary>
	/// Flags a stop and, above 70% of cruise speed, cuts speed by 20% at once; smoothBrake does the
	/// rest.
	/// </summary>
	public void stop()
	{
		bStop = true;
		if (speed > (realSpeed*0.7f)) {
			speed *= 0.8f;
		}
	}

	public void stopAtRedLight()
	{
		bStop = true;
	}

	public void startMove() 
	{
		bStop = false;
	}

	/// <summary>
	/// Only acts on a stopped car with no pending wait. It clears bStop but sets moveTime, and
	/// nextWayPoint keeps braking until moveTime passes.
	/// </summary>
	public void startMoveInTime(float mt)
	{
		if (!bStop) {
			return;
		}
		if (moveTime > Time.time) {
			return;
		}
		moveTime = Time.time + mt;
		startMove ();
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
	/// Steers toward rightLane. The Slerp turns a fraction deltaTime*5 of the way per frame, so at
	/// deltaTime 0.02 it covers 10% of the remaining angle each frame.
	/// </summary>
	private void turnToWayPoint()
	{
		checkNextTurn ();
		if (collision) {
			wayPointRotateTime = Time.time + 1.0f;
		}

		// Flattens the shared waypoint to yaw only, so its right axis stays horizontal for every
		// car using it.
		wayPoints [currentWayPoint].eulerAngles = new Vector3 (0, wayPoints [currentWayPoint].eulerAngles.y, 0);
		rightLane = wayPoints [currentWayPoint].position;
		float laneDist = 3;
		if (busLaneTime > Time.time) {
			laneDist = 9.5f;
		}

		if (reverse) {
			rightLane += wayPoints [currentWayPoint].transform.right * -laneDist;
		} else {
			rightLane += wayPoints [currentWayPoint].transform.right * laneDist;
		}
		rightLane.y = 0.3f;
		targetLookAtPoint = rightLane - this.transform.position;
		targetLookAtPoint = new Vector3 (targetLookAtPoint.x, transform.position.y, targetLookAtPoint.z);
		targetLookAtPoint.Normalize ();
		turnSpeed = 5;
		Vector3 dir = rightLane - this.transform.position;
		dir.Normalize ();
		// dir is normalized just above, so its magnitude is 1, or 0 when the car sits exactly on
		// the lane point, and turnSpeed stays 5 otherwise.
		turnSpeed *= dir.magnitude;
		
		targetLookAtPoint = Vector3.Slerp (this.transform.forward, targetLookAtPoint, Time.deltaTime * turnSpeed );
		targetLookAtPoint += this.transform.position;
		this.transform.LookAt (targetLookAtPoint);
		// Drops any pitch or roll LookAt produced, keeping the car upright.
		this.transform.eulerAngles = new Vector3 (0, this.transform.eulerAngles.y, 0);

	}

	/// <summary>
	/// Values of 2 or less become 28. At a light the wait is 15 minus half this value, so 28 gives
	/// 1 second and 10 gives 10 seconds.
	/// </summary>
	public void setTrafficLightsCounter(float counter)
	{
		trafficLightsCounter = counter;
		if (trafficLightsCounter <= 2) {
			trafficLightsCounter = 28;
		}
	}


	/// <summary>
	/// Caps speed at 10, then scales it each frame by 0.95 minus 0.7*deltaTime (0.936 at deltaTime
	/// 0.02) and snaps it to zero below 1. The car keeps rolling forward meanwhile.
	/// </summary>
	private void smoothBrake() 
	{
		if (speed > 10) {
			speed = 10;
		}
		speed *= 0.95f - Time.deltaTime * 0.7f;
		if (speed < 1.0f) {
			speed = 0f;
		}
		float step = speed * Time.deltaTime;
		transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.forward, step);
	}

	/// <summary>
	/// Adds 20 units per second each frame while below realSpeed, so the last step can pass
	/// realSpeed slightly.
	/// </summary>
	private void smoothAccel()
	{
		if (speed < realSpeed) {
			speed += 20 * Time.deltaTime;
		}
	}

	/// <summary>
	/// Beyond 400 units from the player bus, collisions are ignored and the car is released.
	/// </summary>
	private void checkCollision()
	{
		if ( getPlayerBusDistance() > 400) {
			collision = false;
			startMove();
			return;
		}
		collision = aiCol.checkCollision();
	}

	/// <summary>
	/// Counts a bend when the next waypoint lies more than 80 degrees off the current waypoint's
	/// travel direction. Points 10 units to each side then decide the lane: the outer one when the
	/// next waypoint is nearer the right point.
	/// </summary>
	private void checkNextTurn()
	{
		int nextWayPoint = currentWayPoint + 1;
		// Reverse cars head for the previous waypoint, against its forward and right.
		float side = 1;
		if (reverse) {
			nextWayPoint = currentWayPoint - 1;
			side = -1;
		}
		if (nextWayPoint >= wayPoints.Length) {
			nextWayPoint = 0;
		} else if (nextWayPoint == -1) {
			nextWayPoint = wayPoints.Length - 1;
		}
		Transform next = wayPoints [nextWayPoint];
		Vector3 heading = next.position - wayPoints [currentWayPoint].position;
		Vector3 f = wayPoints [currentWayPoint].forward * side;
		float angle = Vector3.Angle (heading, f);
		if (angle > 80) {
			Vector3 r = wayPoints [currentWayPoint].position + wayPoints [currentWayPoint].right * 10.0f * side;
			Vector3 l = wayPoints [currentWayPoint].position + wayPoints [currentWayPoint].right * -10.0f * side;
			float distanceR = (next.position - r).magnitude;
			float distanceL = (next.position - l).magnitude;
			if (distanceR > distanceL) {
				forceLeftLane ();
			} else {
				forceRightLane ();
			}
		}
	}

	/// <summary>
	/// Outer lane for 30 to 60 seconds; both this and forceLeftLane lock changeLane for 30 seconds.
	/// </summary>
	private void forceRightLane()
	{
		busLaneTime = Time.time + Random.Range (30.0f, 60.0f);
		nextBusLaneTime = Time.time + Random.Range (30.0f, 60.0f);
		laneChangeTime = Time.time + 30.0f;
	
	}

	private void forceLeftLane()
	{
		busLaneTime = 0;
		nextBusLaneTime = Time.time + Random.Range (30.0f, 60.0f);
		laneChangeTime = Time.time + 30.0f;
	}

	/// <summary>
	/// At most once per 60 to 120 seconds and not within 30 units of the waypoint.
	/// Random.Range(0,10) gives 0 to 9, so values 6 to 9 pick the outer lane, a 40% chance.
	/// </summary>
	private void selectLane()
	{
		if (nextBusLaneTime > Time.time) {
			return;
		}
		if ((transform.position - wayPoints [currentWayPoint].position).magnitude < 30.0f) {
			return;
		}
		int rand = Random.Range (0, 10);
		if (rand > 5) {
			busLaneTime = Time.time + Random.Range (60.0f, 120.0f);
		}
		nextBusLaneTime = Time.time + Random.Range (60.0f, 120.0f);
	}

	/// <summary>
	/// Swaps lanes unless locked or near the waypoint; the outer lane then lasts only 5 to 10
	/// seconds, and further changes wait 5 seconds.
	/// </summary>
	public void changeLane()
	{
		if (laneChangeTime > Time.time) {
			return;
		}
		if ((transform.position - wayPoints [currentWayPoint].position).magnitude < 30.0f) {
			return;
		}
		if (busLaneTime > Time.time) {
			busLaneTime = 0;
			nextBusLaneTime = Time.time + Random.Range (30.0f, 60.0f);
			laneChangeTime = Time.time + 5.0f;
		} else {
			busLaneTime = Time.time + Random.Range (5.0f, 10.0f);
			nextBusLaneTime = Time.time + Random.Range (30.0f, 60.0f);
			laneChangeTime = Time.time + 5.0f;
		}
	}

	private float getPlayerBusDistance()
	{
		if (playerBus == null) {
			initPlayerBus ();
		}
		return (playerBus.position - this.transform.position).magnitude;
	}

	public float getWayPointStartTime()
	{
		return wayPointStartTime;
	}

	/// <summary>
	/// Jumps the car behind the next waypoint in travel order. If that waypoint is within 50 units
	/// of the player bus, the index is restored and the car stays put.
	/// </summary>
	public void transformToNextWayPoint()
	{
		int currentWaypointCopy = currentWayPoint;
		if (reverse) {
			currentWayPoint--;
		} else {
			currentWayPoint++;
		}
		if (currentWayPoint == wayPoints.Length) {
			currentWayPoint = 0;
		} else if (currentWayPoint == -1) {
			currentWayPoint = wayPoints.Length - 1;
		}
		if ((wayPoints [currentWayPoint].position - playerBus.position).magnitude < 50.0f) {
			currentWayPoint = currentWaypointCopy;
			return;
		}

		this.gameObject.transform.position = wayPoints [currentWayPoint].position;
		this.gameObject.transform.rotation = wayPoints[currentWayPoint].rotation;
		this.transform.position -= transform.forward * Random.Range(30.0f, 60.0f);
		collisionTime = 0;
	}


	/// <summary>
	/// Per-frame driving step: appearance and distance gating first, then lane and collision
	/// checks, then braking or acceleration, waypoint advance and the move.
	/// </summary>
	private void nextWayPoint()
	{
		if (wayPoints.Length == 0) {
			return;
		}

		if (playerBus == null) {
			initPlayerBus ();
		}
		if (wayPointStartTime > Time.time && started == false) {
			this.transform.position = new Vector3 (transform.position.x, 1000, transform.position.z);
			// Keeps postponing the appearance while the bus is within 1300 units, so the car never
			// pops into view nearby.
			if (getPlayerBusDistance () < 1300) {
				wayPointStartTime = Time.time + 1;
			}
			return;
		}
		if (wayPointStartTime < Time.time && started == false) {
			this.transform.position = new Vector3 (transform.position.x, 0.3f, transform.position.z);
			started = true;
		} else if (wayPointStartTime > Time.time && started == true) {
			this.transform.position = new Vector3 (transform.position.x, 0.3f, transform.position.z);
			return;
		}

		// Past 1500 units from the bus the car halts for 0 to 5 seconds via wayPointStartTime and
		// rechecks.
		if (getPlayerBusDistance () > 1500 && started == true) {
			wayPointStartTime = Time.time + Random.Range (0, 5.0f);
			return;
		}

		selectLane ();
		checkCollision ();
		// collisionTime counts how long the car has stood blocked; moving toward the lane point
		// resets it.
		if ((speed < 1.0f) && (collision)) {
			collisionTime += Time.deltaTime;
		}

		if (collision == false) {
			startMove ();
		}
		if (bStop) {
			smoothBrake ();
			return;
		}
	
		if (moveTime > Time.time) {
			smoothBrake ();
			return;
		}

		if (collision) {
			stopSlowly ();
			return;
		}
	
		smoothAccel ();
		// Arrival threshold is 1.5 frames of travel: at speed 30 and deltaTime 0.02 the car
		// advances within 0.9 units.
		if (Vector3.Distance (rightLane, this.transform.position) < Time.deltaTime * speed * 1.5f) {
			if (reverse) {
				if (wayPoints [currentWayPoint].CompareTag ("WaitTrafficLightReverse")) {
					// Index is stepped and wrapped before returning so the car does not stop at the
					// same light again next frame.
					currentWayPoint--;
					if (currentWayPoint == -1) {
						currentWayPoint = wayPoints.Length - 1;
					}
					stop ();
					stopSlowly ();
					collisionTime = 0;
					// stop sets bStop, so startMoveInTime proceeds and schedules the wait; the
					// counter is then cleared, making the next light wait 15 seconds unless set
					// again.
					startMoveInTime (15.0f - trafficLightsCounter*0.5f);
					trafficLightsCounter = 0;
					return;
				} else {
					currentWayPoint--;
				}

			}else {
				if (wayPoints [currentWayPoint].CompareTag ("WaitTrafficLight")) {
					currentWayPoint++;
					if (currentWayPoint == wayPoints.Length) {
						currentWayPoint = 0;
					}
					stop ();
					stopSlowly ();
					collisionTime = 0;
					startMoveInTime (15.0f - trafficLightsCounter*0.5f);
					trafficLightsCounter = 0;
					return;
				}else {
					currentWayPoint++;
				}
			}

			if (currentWayPoint == wayPoints.Length) {
				currentWayPoint = 0;
			}
			else if (currentWayPoint == -1) {
				currentWayPoint = wayPoints.Length - 1;
			}
		}
		turnToWayPoint ();

		float step = speed * Time.deltaTime;
		// wayPointRotateTime holds position for a second when turnToWayPoint saw a collision,
		// though the car still turns.
		if (wayPointRotateTime < Time.time) {
			transform.position = Vector3.MoveTowards (transform.position, rightLane, step);
			collisionTime = 0;
		}
		transform.position = new Vector3 (transform.position.x, 0.3f, transform.position.z);

	}

	
	/// <summary>
	/// Only Running drives the car; Ready zeroes its speed and any other state leaves it untouched.
	/// </summary>
	void Update ()
	{
		if (GameManager.ins.state == GameManager.State.Running) {
			nextWayPoint ();
		}else if (GameManager.ins.state == GameManager.State.Ready) {
			speed = 0;
		}
	}



}
