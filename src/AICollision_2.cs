/*
 * Works as a polling collision responder paired with AIMove_2, using wider thresholds, speed
 * matching and a stuck recovery. checkCollision runs at most every 0.01 to 0.02 seconds. Three
 * rays from FrontPos feed the shared collision flag, and the front, right and left hits then stop,
 * slow, change lane, back off or clear it. A car that has been in collision a long time and is
 * almost stopped turns and reverses. Update carries timed reversing and left turning forward until
 * their deadlines.
 */
using System;
using UnityEngine;

public class AICollision_2 : MonoBehaviour
{
	private void Start()
	{
		this.frontPos = base.transform.FindChild("FrontPos");
		this.aiMove = base.transform.GetComponent<AIMove_2>();
		// Each instance overwrites this static, so it holds the last one started.
		AICollision_2.ins = this;
		this.collision = false;
		this.checkCollisionTime = 0f;
		this.bTurning = false;
		this.noCollisionTime = 0f;
	}

	public bool isTurning()
	{
		return this.bTurning;
	}

	private float getAngleDiff(Transform t1, Transform t2)
	{
		return Quaternion.Angle(t1.rotation, t2.rotation);
	}

	/// <summary>
	/// Rejects colliders whose grandparent is this car, so its own body never matches.
	/// </summary>
	private bool checkColliderTag(Transform self, RaycastHit hit, string tag)
	{
		return hit.collider && hit.collider.gameObject.CompareTag(tag) && hit.collider.gameObject.transform.parent.parent != self;
	}

	/// <summary>
	/// Returns the nearest car, bus or human hit, or a default hit with a null collider. Each match
	/// sets collision true.
	/// </summary>
	public RaycastHit getClosestColliderCar(Vector3 rayStart, Vector3 rayDir, float rayDist)
	{
		RaycastHit resultHit = default(RaycastHit);
		foreach (RaycastHit hit in Physics.RaycastAll(rayStart, rayDir, rayDist))
		{
			if (!this.checkColliderTag(base.transform, hit, "AICar") && !this.checkColliderTag(base.transform, hit, "PlayerBus") && !this.checkColliderTag(base.transform, hit, "Human"))
			{
				continue;
			}
			this.collision = true;
			if (resultHit.collider == null)
			{
				resultHit = hit;
			}
			else if (resultHit.distance > hit.distance)
			{
				resultHit = hit;
			}
		}
		return resultHit;
	}

	/// <summary>
	/// Only lights facing roughly toward this car, more than 150 degrees apart, count. Red slows
	/// the car and sets collision; any other state passes the light's counter to AIMove_2.
	/// </summary>
	private RaycastHit checkTrafficLight(Vector3 rayStart, Vector3 rayDir, float rayDist)
	{
		RaycastHit result = default(RaycastHit);
		foreach (RaycastHit hit in Physics.RaycastAll(rayStart, rayDir, rayDist))
		{
			if (this.checkColliderTag(base.transform, hit, "LightViolation"))
			{
				Transform front = hit.collider.gameObject.transform.FindChild("Front");
				float angleDiff = this.getAngleDiff(front, base.transform);
				if (angleDiff > 150f)
				{
					result = hit;
					if (hit.collider.gameObject.transform.parent.GetComponent<TrafficLightsEU>().lightStatusRed())
					{
						this.aiMove.stopSlowly();
						this.collision = true;
					}
					else
					{
						this.aiMove.setTrafficLightsCounter(hit.collider.gameObject.transform.parent.GetComponent<TrafficLightsEU>().getTrafficLightsCounter());
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Reverses at 4 units per second with no probe for what is behind.
	/// </summary>
	private void moveBackward()
	{
		base.transform.position += base.transform.forward * -4f * Time.deltaTime;
	}

	private void turnLeft()
	{
		base.transform.eulerAngles += new Vector3(0f, UnityEngine.Random.Range(-10f, -20f) * Time.deltaTime, 0f);
	}

	private void turnRight()
	{
		base.transform.eulerAngles += new Vector3(0f, UnityEngine.Random.Range(10f, 20f) * Time.deltaTime, 0f);
	}

	/// <summary>
	/// Uses one sphere of radius 4 centred 10 ahead of FrontPos and raised 2, with no distance gate
	/// on the bus.
	/// </summary>
	private bool checkForPlayerBus()
	{
		Vector3 center = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * 10f;
		Collider[] colliders = Physics.OverlapSphere(center, 4f);
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i].gameObject.CompareTag("PlayerBus"))
			{
				return true;
			}
		}
		return false;
	}

	public bool checkCollision()
	{
		if (this.checkCollisionTime > Time.time)
		{
			return this.collision;
		}
		// Cleared before the rays, which only ever set it true; the clauses below may clear it
		// again.
		this.collision = false;
		if (this.noCollisionTime > Time.time)
		{
			return this.collision;
		}
		float speed = this.aiMove.getSpeed();
		float realSpeed = this.aiMove.getRealSpeed();
		// The front ray starts 10 behind FrontPos and reaches 30, so hit distance 10 means level
		// with FrontPos and 15 means 5 ahead.
		Vector3 rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -10f;
		Vector3 rayDir = this.frontPos.forward;
		RaycastHit frontHit = this.getClosestColliderCar(rayStart, rayDir, 30f);
		rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -1f;
		rayDir = this.frontPos.forward + base.transform.right * 0.6f;
		RaycastHit rightHit = this.getClosestColliderCar(rayStart, rayDir, 18f);
		rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -1f;
		rayDir = this.frontPos.forward + this.frontPos.right * -0.6f;
		RaycastHit leftHit = this.getClosestColliderCar(rayStart, rayDir, 18f);
		if (this.collision)
		{
			if (frontHit.collider != null)
			{
				// For example, a hit at 12 skips this branch and takes the next. There a nearly
				// stopped car creeps back and reverses for a second, then slows.
				if (frontHit.distance < 10f)
				{
					base.transform.position += base.transform.forward * UnityEngine.Random.Range(-1f, -10f) * Time.deltaTime;
					this.backTime = Time.time + 1f;
					if (frontHit.collider.gameObject.CompareTag("PlayerBus") && GameManager.ins.getSpeed() < 1f)
					{
						this.backTime = 0f;
						this.aiMove.stop();
						this.aiMove.setCollisionTime(0f);
					}
				}
				else if (frontHit.distance < 15f)
				{
					if (speed < 1f)
					{
						base.transform.position += base.transform.forward * -4f * Time.deltaTime;
						this.backTime = Time.time + 1f;
						if (frontHit.collider.gameObject.CompareTag("PlayerBus") && GameManager.ins.getSpeed() < 1f)
						{
							this.backTime = 0f;
							this.aiMove.stop();
							this.aiMove.setCollisionTime(0f);
						}
					}
					this.aiMove.stopSlowly();
				}
				// The ray is 30 long, so nearly every front hit passes this and any car ahead
				// triggers a lane change.
				if (frontHit.distance < 30f)
				{
					this.aiMove.changeLane();
				}
				// A faster car more than 15 away ends the collision and restarts movement after
				// 0.1 to 0.5 seconds. Otherwise a slower car ahead makes this car adopt its real
				// speed.
				if (frontHit.collider.gameObject.CompareTag("AICar") && frontHit.collider.gameObject.transform.parent.parent.GetComponent<AIMove_2>().getSpeed() > speed && frontHit.distance > 15f)
				{
					this.collision = false;
					this.aiMove.startMoveInTime(UnityEngine.Random.Range(0.1f, 0.5f));
				}
				else if (frontHit.collider.gameObject.CompareTag("AICar") && frontHit.collider.gameObject.transform.parent.parent.GetComponent<AIMove_2>().getRealSpeed() < realSpeed)
				{
					this.aiMove.setRealSpeed(frontHit.collider.gameObject.transform.parent.parent.GetComponent<AIMove_2>().getRealSpeed());
				}
			}
			if (rightHit.collider != null)
			{
				// With nothing ahead, a right hit farther than 4 clears collision. Within 4 and
				// nearly stopped, the car backs off turning left for a second, unless the obstacle
				// is the bus.
				if (frontHit.collider == null && rightHit.distance > 4f)
				{
					this.collision = false;
				}
				else if (frontHit.collider == null && rightHit.distance <= 4f && speed < 1f)
				{
					base.transform.eulerAngles += new Vector3(0f, UnityEngine.Random.Range(-10f, -20f) * Time.deltaTime, 0f);
					base.transform.position += base.transform.forward * -4f * Time.deltaTime;
					this.backTime = Time.time + 1f;
					this.leftTime = Time.time + 1f;
					this.aiMove.stopSlowly();
					if (rightHit.collider.gameObject.CompareTag("PlayerBus") && GameManager.ins.getSpeed() < 1f)
					{
						this.backTime = 0f;
						this.leftTime = 0f;
						this.aiMove.stop();
						this.aiMove.setCollisionTime(0f);
					}
					if (rightHit.collider.gameObject.CompareTag("PlayerBus"))
					{
						this.leftTime = 0f;
					}
				}
				if (rightHit.distance <= 4f)
				{
					this.aiMove.stop();
					this.aiMove.changeLane();
				}
				else if (rightHit.distance <= 6f)
				{
					this.aiMove.stopSlowly();
					if (rightHit.collider.gameObject.CompareTag("PlayerBus") && GameManager.ins.getSpeed() < 1f)
					{
						this.aiMove.stop();
						this.aiMove.setCollisionTime(0f);
					}
				}
			}
			if (leftHit.collider != null)
			{
				// A car within 4 units on the right still blocks.
				if (frontHit.collider == null && leftHit.distance > 4f && (rightHit.collider == null || rightHit.distance > 4f))
				{
					this.collision = false;
				}
				if (leftHit.distance <= 4f)
				{
					this.aiMove.stop();
				}
				else if (leftHit.distance <= 6f)
				{
					this.aiMove.stopSlowly();
					if (leftHit.collider.gameObject.CompareTag("PlayerBus"))
					{
						this.leftTime = 0f;
					}
					if (leftHit.collider.gameObject.CompareTag("PlayerBus") && GameManager.ins.getSpeed() < 1f)
					{
						this.aiMove.stop();
						this.aiMove.setCollisionTime(0f);
					}
				}
			}
		}
		// Stuck recovery: after a collision time above 25 while nearly stopped, the car turns
		// right by default, or left if anything was hit on the right. It then steps back and keeps
		// reversing for 2 seconds.
		if (this.aiMove.getCollisionTime() > 25f && speed < 0.2f)
		{
			float d = 1f;
			if (rightHit.collider != null)
			{
				d = -1f;
			}
			base.transform.eulerAngles += new Vector3(0f, UnityEngine.Random.Range(10f, 20f) * Time.deltaTime * d, 0f);
			base.transform.position += base.transform.forward * -4f * Time.deltaTime;
			this.backTime = Time.time + 2f;
		}
		// The bus sphere overrides all the clearing above and forces collision true.
		if (this.checkForPlayerBus())
		{
			this.aiMove.stop();
			this.aiMove.setCollisionTime(0f);
			this.collision = true;
			this.leftTime = 0f;
		}
		rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -1f;
		rayDir = this.frontPos.forward;
		// Red lights are checked after all the clearing, so they keep collision true in the
		// result.
		this.checkTrafficLight(rayStart, rayDir, 30f);
		this.checkCollisionTime = Time.time + UnityEngine.Random.Range(0.01f, 0.02f);
		return this.collision;
	}

	/// <summary>
	/// backTime and leftTime are absolute deadlines compared against Time.time.
	/// </summary>
	private void Update()
	{
		if (this.backTime > Time.time)
		{
			this.moveBackward();
		}
		if (this.leftTime > Time.time)
		{
			this.turnLeft();
		}
	}

	public static AICollision_2 ins;

	private bool collision;

	private float checkCollisionTime;

	private float leftTime;

	private float rightTime;

	private float backTime;

	private bool bTurning;

	private AIMove_2 aiMove;

	private Transform frontPos;

	private float noCollisionTime;
}
