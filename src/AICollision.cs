/*
 * Handles obstacle reactions for an AI car whose movement belongs to a sibling AIMove component.
 * Callers poll checkCollision, which runs at most once per short random interval. It casts one
 * forward ray and two angled rays from the FrontPos child, and reacts to the closest car, bus or
 * human on each by stopping, slowing, changing lane or nudging backward. It then probes for the
 * player bus with overlap spheres and checks traffic lights ahead. The ray helpers set the shared
 * collision flag as a side effect, and the per-side flags later narrow it. Update carries on the
 * timed reversing and left turning each frame until their deadlines pass.
 */
using System;
using UnityEngine;

public class AICollision : MonoBehaviour
{
	private void Start()
	{
		this.frontPos = base.transform.FindChild("FrontPos");
		this.aiMove = base.transform.GetComponent<AIMove>();
		// Every instance overwrites this static, so it refers to whichever AICollision started
		// last.
		AICollision.ins = this;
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
	/// Matches a hit by tag and rejects colliders whose grandparent is this car's transform, so the
	/// car never reports its own body. Unity's implicit bool makes a default hit with no collider
	/// fail at the first test.
	/// </summary>
	private bool checkColliderTag(Transform self, RaycastHit hit, string tag)
	{
		return hit.collider && hit.collider.gameObject.CompareTag(tag) && hit.collider.gameObject.transform.parent.parent != self;
	}

	/// <summary>
	/// Returns the nearest hit tagged AICar, PlayerBus or Human, or a default hit with a null
	/// collider when none match; checkCollision tests for that null. Any match also sets the shared
	/// collision flag, which is how checkCollision learns that something was seen.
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
	/// Only lights whose Front child is turned more than 150 degrees from this car, so facing
	/// roughly toward it, count. Red slows the car and forces collision true; otherwise the light's
	/// counter is handed to AIMove. checkCollision ignores the returned hit.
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
	/// Runs every frame while backTime lies ahead, reversing at 4 units per second. If the bus sits
	/// behind, backTime is zeroed instead, which ends the reversal at once.
	/// </summary>
	private void moveBackward()
	{
		if (this.checkForPlayerBusBehind())
		{
			this.backTime = 0f;
			return;
		}
		base.transform.position += base.transform.forward * -4f * Time.deltaTime;
	}

	/// <summary>
	/// Yaws left by a random 10 to 20 degrees per second. Zeroing leftTime when the bus is on the
	/// left ends the turn.
	/// </summary>
	private void turnLeft()
	{
		if (this.checkForPlayerBusLeft())
		{
			this.leftTime = 0f;
			return;
		}
		base.transform.eulerAngles += new Vector3(0f, UnityEngine.Random.Range(-10f, -20f) * Time.deltaTime, 0f);
	}

	private void turnRight()
	{
		base.transform.eulerAngles += new Vector3(0f, UnityEngine.Random.Range(10f, 20f) * Time.deltaTime, 0f);
	}

	/// <summary>
	/// Returns false without a physics query when the bus is more than 100 units away. The 4-unit
	/// sphere sits 3 back and 3 left of FrontPos, raised 2.
	/// </summary>
	private bool checkForPlayerBusLeft()
	{
		if ((base.transform.position - GameManager.ins.getBus().position).magnitude > 100f)
		{
			return false;
		}
		Vector3 center = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -3f + this.frontPos.right * -3f;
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

	/// <summary>
	/// Same 100-unit gate; the sphere is centred 6 behind FrontPos.
	/// </summary>
	private bool checkForPlayerBusBehind()
	{
		if ((base.transform.position - GameManager.ins.getBus().position).magnitude > 100f)
		{
			return false;
		}
		Vector3 center = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -6f;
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

	/// <summary>
	/// Uses two spheres, both raised 2: radius 4.5 centred 6 ahead of FrontPos, then radius 2.8
	/// centred 4 behind it.
	/// </summary>
	private bool checkForPlayerBus()
	{
		if ((base.transform.position - GameManager.ins.getBus().position).magnitude > 100f)
		{
			return false;
		}
		Vector3 center = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * 6f;
		Collider[] colliders = Physics.OverlapSphere(center, 4.5f);
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i].gameObject.CompareTag("PlayerBus"))
			{
				return true;
			}
		}
		center = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -4f;
		colliders = Physics.OverlapSphere(center, 2.8f);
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
		// Between checks the cached result is returned, so the rays only run once the interval set
		// at the end has passed.
		if (this.checkCollisionTime > Time.time)
		{
			return this.collision;
		}
		// All flags are cleared before the rays, because the ray helpers only ever set collision
		// to true.
		this.collision = false;
		this.frontCollision = false;
		this.leftCollision = false;
		this.rightCollision = false;
		if (this.noCollisionTime > Time.time)
		{
			return this.collision;
		}
		float speed = this.aiMove.getSpeed();
		// The front ray starts 10 behind FrontPos and reaches 30, so hit distance is measured from
		// that start. For example, distance 22 is 12 units ahead of FrontPos and 15 is 5 ahead.
		Vector3 rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -10f;
		Vector3 rayDir = this.frontPos.forward;
		RaycastHit frontHit = this.getClosestColliderCar(rayStart, rayDir, 30f);
		rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -1f;
		// Adding 0.65 of right to forward points the ray about 33 degrees to the side. Both side
		// rays start 1 behind FrontPos and reach 18.
		rayDir = this.frontPos.forward + base.transform.right * 0.65f;
		RaycastHit rightHit = this.getClosestColliderCar(rayStart, rayDir, 18f);
		rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -1f;
		rayDir = this.frontPos.forward + this.frontPos.right * -0.65f;
		RaycastHit leftHit = this.getClosestColliderCar(rayStart, rayDir, 18f);
		if (this.collision)
		{
			this.frontCollision = false;
			if (frontHit.collider != null && frontHit.distance < 22f)
			{
				this.frontCollision = true;
			}
			if (frontHit.collider != null && this.frontCollision)
			{
				// Under 15 the car stops and creeps back for a second. If the blocker is the
				// player bus and the bus is nearly still, the reversal is cancelled and the
				// collision time reset.
				if (frontHit.distance < 15f && !this.checkForPlayerBusBehind())
				{
					this.aiMove.stop();
					base.transform.position += base.transform.forward * UnityEngine.Random.Range(-1f, -10f) * Time.deltaTime;
					this.backTime = Time.time + 1f;
					if (frontHit.collider.gameObject.CompareTag("PlayerBus") && GameManager.ins.getSpeed() < 1f)
					{
						this.backTime = 0f;
						this.aiMove.stop();
						this.aiMove.setCollisionTime(0f);
					}
				}
				else if (frontHit.distance < 22f && !this.checkForPlayerBusBehind())
				{
					this.aiMove.stopSlowly();
				}
				if (frontHit.distance < 22f)
				{
					this.aiMove.changeLane();
				}
				// A car ahead that is faster than this one and more than 10 away clears
				// frontCollision, so it alone no longer keeps collision set.
				if (frontHit.collider.gameObject.CompareTag("AICar") && frontHit.collider.gameObject.transform.parent.parent.GetComponent<AIMove>().getSpeed() > speed && frontHit.distance > 10f)
				{
					this.frontCollision = false;
				}
			}
			this.rightCollision = false;
			if (rightHit.collider != null && rightHit.distance <= 6f)
			{
				this.rightCollision = true;
			}
			if (rightHit.collider != null && this.rightCollision)
			{
				// The car backs off and turns left for a second only when nothing is ahead, the
				// side hit is within 4 and this car is nearly stopped. A bus on the right cancels
				// the left turn.
				if (frontHit.collider == null && rightHit.distance <= 4f && !this.checkForPlayerBusLeft() && speed < 1f)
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
				if (rightHit.distance <= 6f && rightHit.collider.gameObject.CompareTag("PlayerBus"))
				{
					this.aiMove.stop();
					if (speed < 1f)
					{
						base.transform.position += base.transform.forward * -4f * Time.deltaTime;
						this.backTime = Time.time + 1f;
						this.aiMove.setCollisionTime(0f);
					}
				}
			}
			this.leftCollision = false;
			if (leftHit.collider != null && leftHit.distance <= 6f)
			{
				this.leftCollision = true;
			}
			if (leftHit.collider != null && this.leftCollision)
			{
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
				if (leftHit.distance <= 6f && leftHit.collider.gameObject.CompareTag("PlayerBus"))
				{
					this.aiMove.stop();
					if (speed < 1f)
					{
						base.transform.position += base.transform.forward * -4f * Time.deltaTime;
						this.backTime = Time.time + 1f;
						this.aiMove.setCollisionTime(0f);
					}
				}
			}
		}
		// Once the collision time exceeds 45, AIMove moves the car to its next waypoint.
		if (this.aiMove.getCollisionTime() > 45f)
		{
			this.aiMove.transformToNextWayPoint();
		}
		// With no side flag left, collision drops, even if a ray hit something beyond the
		// thresholds.
		if (!this.frontCollision && !this.leftCollision && !this.rightCollision)
		{
			this.collision = false;
		}
		// A bus found by the spheres overrides everything above and forces collision true.
		if (this.checkForPlayerBus())
		{
			this.aiMove.stop();
			this.aiMove.setCollisionTime(0f);
			this.collision = true;
			this.leftTime = 0f;
		}
		rayStart = this.frontPos.position + new Vector3(0f, 2f, 0f) + this.frontPos.forward * -1f;
		rayDir = this.frontPos.forward;
		// This runs after the clearing above, so a red light keeps collision true in the returned
		// value.
		this.checkTrafficLight(rayStart, rayDir, 20f);
		// The next real check comes 0.05 to 0.1 seconds later.
		this.checkCollisionTime = Time.time + UnityEngine.Random.Range(0.05f, 0.1f);
		return this.collision;
	}

	/// <summary>
	/// backTime and leftTime are absolute Time.time deadlines, and both manoeuvres can run in the
	/// same frame.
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

	public static AICollision ins;

	private bool collision;

	private bool frontCollision;

	private bool leftCollision;

	private bool rightCollision;

	private float checkCollisionTime;

	private float leftTime;

	private float rightTime;

	private float backTime;

	private bool bTurning;

	private AIMove aiMove;

	private Transform frontPos;

	private float noCollisionTime;
}
