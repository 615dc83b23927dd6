using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Walks between random nav-mesh polygon centres via PathFinder. On arrival it may pick another
/// NPC, walk to it, and talk for 3 to 7 seconds once within targetDistance.
/// </summary>
public class NPC : MonoBehaviour {
	const float		MAX_RANGE = 50.0f;

	public float	targetDistance = 4.0f;
	public float	rotationSpeed = 35.0f;
	public float	walkingSpeed = 0.075f;
	public float	accelerateTime = 1.25f;
	public float	deccelerateTime = 0.7f;
	public float	rotationThreshold = 0.5f;

	private CharacterController	charController;
	private Transform			myTransform;
	private Animation			myAnimation;

	private PathFinder			pathFinder;
	private Vector3[]			path;
	private int					pathIndex;

	private Vector3				prevPosition;
	private Vector3				velocity;
	private float				targetSpeed;
	private float				currentSpeed;

	/// <summary>
	/// Shared by all NPCs and kept in step by OnEnable and OnDisable, so only enabled NPCs can be
	/// chosen to talk to.
	/// </summary>
	private static List<NPC>	allNPCs;

	private NPC					targetNPC;
	private bool				waitForNPC;
	private float				talkTimer;

	// Use this for initialization
	void Start () {
		charController = this.GetComponentInChildren<CharacterController>();
		myTransform = this.GetComponent<Transform>();
		myAnimation = GetComponentInChildren<Animation>();

		myAnimation["idle"].enabled = true;
		myAnimation["idle"].weight = 1.0f;

		myAnimation["walk"].enabled = true;
		myAnimation["walk"].weight = 0.0f;

		myAnimation["idle_speak"].enabled = true;
		myAnimation["idle_speak"].weight = 0.0f;

		prevPosition = myTransform.position;
		targetSpeed = 0.0f;
		currentSpeed = 0.0f;
		targetNPC = null;
		waitForNPC = false;
		talkTimer = 0.0f;

		pathFinder = GetComponent<PathFinder>();
		if (null == pathFinder) {
			pathFinder = gameObject.AddComponent<PathFinder>();
		}

		pathFinder.OnPathCreated = OnPathSearchComplete;
		pathFinder.edgeOffset = 0.75f;
		// A one-point path at the NPC's own position counts as reached on the first Update, which
		// starts the first search.
		path = new Vector3[] { myTransform.position };
		pathIndex = 0;

		InitOutfit();
	}

	void OnEnable() {
		if (allNPCs == null) {
			allNPCs = new List<NPC>();
		}

		allNPCs.Add(this);
	}

	void OnDisable() {
		if (allNPCs != null) {
			allNPCs.Remove(this);
		}
	}

	// Update is called once per frame
	void Update () {

		// Wait for path finding
		if (pathFinder.IsBusy) {
			return;
		}

		// Check if agent has reached target position...
		if (pathIndex >= 0 && pathIndex < path.Length) {
			Vector3 toTarget = path[pathIndex] - myTransform.position;
			// Squared distances avoid a square root: the default targetDistance 4 compares against
			// 16.
			if (toTarget.sqrMagnitude <= targetDistance * targetDistance) {

				// Advance to next target position
				pathIndex++;
				if (pathIndex == path.Length) {
					targetSpeed = 0.0f;

					// Unless we've hit someone while walking, start a
					// conversation!
					if (!waitForNPC) {

						// Try to find an NPC to talk to
						CheckForNPCTalk();

						// Unless we have someone to talk to, pick a new target
						// position on the navigation mesh.
						if (null == targetNPC) {
							PickRandomPosition();
						}
					}
				}

			} else {
				MoveToTarget(toTarget);
			}
		}


		// Facing and talking only happen once the NPC has stopped, with targetSpeed at 0.
		if (targetNPC != null && this.targetSpeed == 0.0f) {
			// Face target NPC
			TurnToNPC();

			// Talk for a bit before moving on
			if (this.talkTimer <= 0.0f) {
				// Countdown after conversation starts
				if ((targetNPC.myTransform.position - myTransform.position).sqrMagnitude
					<= targetDistance * targetDistance) {
					// The talk countdown begins only once the partner is within targetDistance.
					this.talkTimer = Random.Range(3.0f, 7.0f);
				}

			} else {
				this.talkTimer -= Time.deltaTime;

				// Check if conversation ended
				if (this.talkTimer <= 0.0f) {

					// Let's move on!
					targetNPC = null;
					waitForNPC = false;
					PickRandomPosition();
				}

			}
		}

		// Calculate velocity
		this.velocity = this.prevPosition - myTransform.position;
		// velocity is the previous position minus the current one per second, so it points against
		// the motion. Only its length is used, in MoveToTarget.
		this.velocity /= Time.deltaTime;
		this.prevPosition = myTransform.position;
		
		// Ease in / ease out of animations
		if (currentSpeed < this.targetSpeed) {
			// Speed ramps at 1 / accelerateTime per second: 0 to 1 takes 1.25 s, and 1 to 0 takes
			// 0.7 s.
			currentSpeed += Time.deltaTime / accelerateTime;
			currentSpeed = Mathf.Min(currentSpeed, targetSpeed);
		} else {
			currentSpeed -= Time.deltaTime / deccelerateTime;
			currentSpeed = Mathf.Max(currentSpeed, targetSpeed);
		}
		// The walk weight and the idle or idle_speak weight always add up to 1.
		myAnimation["walk"].weight = currentSpeed;
		if (this.talkTimer <= 0.0f) {
			myAnimation["idle"].weight = 1.0f - currentSpeed;
			myAnimation["idle_speak"].weight = 0.0f;
		} else {
			myAnimation["idle"].weight = 0.0f;
			myAnimation["idle_speak"].weight = 1.0f - currentSpeed;
		}
		
	}

	private void MoveToTarget(Vector3 toTarget) {
		Vector3 pos = myTransform.position;
		Vector3 rot = myTransform.eulerAngles;
		Vector3 facing = myTransform.forward;
		Vector3 dir = toTarget.normalized;

		float angle = Vector3.Angle(facing, dir);
		Vector3 cross = Vector3.Cross(facing, dir);
		// A negative y in the cross product means the target lies to the left, so the angle gets a
		// negative sign.
		if (cross.y < 0.0f) {
			angle = -angle;
		}

		// Turning towards target
		float turn = Mathf.Clamp(angle / rotationSpeed, -1.0f, 1.0f);
		// The turn rate peaks at rotationSpeed degrees per second and eases inside that angle.
		// With 35, a gap of 17.5 degrees turns at half rate.
		rot.y += turn * rotationSpeed * Time.deltaTime;
		myTransform.eulerAngles = rot;

		// A full turn with rotationThreshold 0.5 halves the speed. Moving 2 units per second with
		// 4 left multiplies it further by 1 - 4/16 = 0.75.
		targetSpeed = 1.0f - Mathf.Clamp01(Mathf.Abs(turn * this.rotationThreshold));
		targetSpeed *= 1.0f - Mathf.Clamp01(this.velocity.sqrMagnitude / toTarget.sqrMagnitude);

		// walkingSpeed is a distance per frame. SimpleMove takes a speed per second, hence the
		// division by deltaTime.
		Vector3 delta = facing * currentSpeed * walkingSpeed;
		if (this.charController != null) {
			delta /= Time.deltaTime;
			charController.SimpleMove(delta);
		} else {
			pos += delta;
			myTransform.position = pos;
		}
	}

	private void CheckForNPCTalk() {
		// Select a random NPC
		if (null == targetNPC && UnityEngine.Random.value < 0.25f) {
			// Each arrival has a 25% chance. The list always holds this enabled NPC, and picking
			// itself or a busy NPC simply yields no talk.
			NPC other = allNPCs[Random.Range(0, allNPCs.Count)];
			if (other != null && !other.waitForNPC
				&& null == other.targetNPC && !ReferenceEquals(this, other)) {
				if ((other.myTransform.position - myTransform.position).sqrMagnitude 
					> targetDistance * targetDistance) {
					targetNPC = other;
					Vector3 pos = targetNPC.myTransform.position;
					// No search starts while either one stands off the navigation mesh (cutting a corner):
					// then there is no talk.
					if (!pathFinder.SetTarget(ref pos)) {
						targetNPC = null;
						return;
					}

					other.waitForNPC = true;
					other.targetNPC = this;
					// An empty path fails the range check in Update, so the partner stands still
					// until the talk ends.
					other.path = new Vector3[] {};
					other.pathIndex = 0;
					other.targetSpeed = 0.0f;
				}
			}
		}
	}

	private void PickRandomPosition() {
		// An empty polygon list makes the index below fail.
		IList<NMesh.Polygon> polygons = pathFinder.Polygons;
		int randomPolyIdx = Random.Range(0, polygons.Count);
		Vector3 target = polygons[randomPolyIdx].Center;
		pathFinder.SetTarget(ref target);
	}

	private void TurnToNPC() {
		Vector3 toTarget = targetNPC.myTransform.position - myTransform.position;
		Vector3 facing = myTransform.forward;
		Vector3 dir = toTarget.normalized;

		float angle = Vector3.Angle(facing, dir);
		Vector3 cross = Vector3.Cross(facing, dir);
		if (cross.y < 0.0f) {
			angle = -angle;
		}
		
		// Turning towards target
		Vector3 rot = myTransform.eulerAngles;
		float turn = Mathf.Clamp(angle / rotationSpeed, -1.0f, 1.0f);
		rot.y += turn * rotationSpeed * Time.deltaTime;
		myTransform.eulerAngles = rot;
	}

	/// <summary>
	/// Groups renderers by name up to the last '_', so "Hat_2" falls under "Hat", and keeps one
	/// renderer per group. Groups whose key starts with '_' are optional: half the time toKeep may
	/// be -1, which destroys the whole group.
	/// </summary>
	private void InitOutfit() {
		Dictionary<string, List<Renderer>> sets = new Dictionary<string, List<Renderer>>();

		// All renderers have a name of "BodyPart_N" where "N" is the outfit
		// set this renderer belongs to. This method pick a random set and
		// destroys the rest.
		Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++) {
			Renderer renderer = renderers[i];
			string name = renderer.name;
			int nameIndex = name.LastIndexOf('_');
			if (nameIndex > 0) {
				name = name.Substring(0, nameIndex);
			}

			List<Renderer> list;
			if (!sets.TryGetValue(name, out list)) {
				list = new List<Renderer>();
				sets.Add(name, list);
			}

			list.Add(renderers[i]);
		}

		foreach (KeyValuePair<string, List<Renderer>> entry in sets) {
			string partName = entry.Key;
			IList<Renderer> set = entry.Value;

			int toKeep;
			if (partName.StartsWith("_") && Random.value > 0.5f) {
				toKeep = UnityEngine.Random.Range(-1, set.Count);
			} else {
				toKeep = Random.Range(0, set.Count);
			}

			// Destroy all renderers for the rest of this body part
			for (int i = 0; i < set.Count; i++) {
				if (i != toKeep) {
					GameObject.Destroy(set[i].gameObject);
					set[i] = null;
				}
			}
		}
	}

	private void OnPathSearchComplete(Transform transform, IList<NMesh.PathPoint> path) {
		// A partner stays put for its talk: a search it started before it was picked ends unused.
		if (waitForNPC) {
			return;
		}

		// Convert PathPoint to Vector3 path
		this.path = new Vector3[path.Count];
		for (int i = 0; i < this.path.Length; i++) {
			this.path[i] = path[i].position;
		}

		// A new path always restarts at its first point.
		pathIndex = 0;
	}
}
