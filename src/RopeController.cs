/*
 * Builds a physics rope between two GameObjects as a chain of rigidbody segments linked by
 * FixedJoints, draws it through the LineRenderer, and later fades and hides it. BuildRope must run
 * before Update, Sleep, WakeUp or DeactivateRope, since they index the arrays it creates. Drawing
 * is switched on and off by the visibility callbacks, but only once the rope is built and the game
 * is in the level scene. DeactivateRope changes the segment physics, then a coroutine fades the
 * line's alpha and finally deactivates the object.
 */
using UnityEngine;
using System.Collections;
[RequireComponent (typeof(LineRenderer))]
public class RopeController : MonoBehaviour {
	public GameObject pointA;
	public GameObject pointB;
	
	bool ropeBuilt;
	/// <summary>
	/// Segments per unit of distance between the endpoints: endpoints 5 units apart give (int)(5 *
	/// 2.4) = 12 segments.
	/// </summary>
	private float resolution = 2.4f;
	
	private float ropeDrag = 0.05f;
	private float ropeAngularDrag = 0.1f;
	private int iterationCount = 5;
	
	internal bool ropeActive = true;
	
	Vector3[] segmentPos;
	
	private GameObject[] ropeGameObjects;
	internal Rigidbody[] ropeRigidbodies;
	private CapsuleCollider[] ropeColliders;
	internal FixedJoint[] ropeJoints;
	
	public LineRenderer line;
	private int segments;
	
	private float colliderRadius = 0.1f;
	private float colliderHeight = 1.2f;
	
	private Vector3 jointAxis = new Vector3(1,0,0);
	private Vector3 jointAnchor = new Vector3(0, 0, 0);
	public PhysicMaterial physicMaterial;
	private int colliderDirection = 0;
	public Transform thisTransform;
	
	internal bool drawRope = false;
	
	private float currentFade;
	
	void OnDrawGizmos(){
		// Edit-mode preview only: draws a straight two-point line between the endpoints.
		if (!Application.isPlaying && pointA && pointB) {
			line = this.gameObject.GetComponent<LineRenderer>();
			line.SetPosition(0, pointA.transform.position);
			line.SetPosition(1, pointB.transform.position);
		}
	}
	
	
	public void Awake(){
		if (thisTransform == null) {
			thisTransform = this.transform;
		} 
	}

	public void Update(){
		if(drawRope){
			for (int i = 0; i < segments; i++) {
				// Only x and y are copied, with y raised by 0.04. The Vector2 converts to a
				// Vector3 with z set to 0.
				line.SetPosition(i, new Vector2(ropeRigidbodies[i].position.x, ropeRigidbodies[i].position.y + 0.04f));
			}
		}
	}
	
	public void OnBecameVisible(){
		if (ropeBuilt && GameManager.instance.gameScene == gameScenes.level) {
			drawRope = true;
		}
	}
	
	public void OnBecameInvisible(){
		if (ropeBuilt && GameManager.instance.gameScene == gameScenes.level) {
			drawRope = false;
		}
	}
	
	public void Sleep(){
		for (int i = 0; i < segments; i++) {
			if(!ropeRigidbodies[i].IsSleeping()){
				ropeRigidbodies[i].Sleep();
			}
		}
	}

	void WakeUp(){
	
		for (int i = 0; i < segments; i++) {
			if(ropeRigidbodies[i].IsSleeping()){
				ropeRigidbodies[i].WakeUp();
			}
		}
	}

	internal void BuildRope(){
		//Calculate how many segments will appear on the line
		segments = (int)(Vector3.Distance(pointA.transform.position, pointB.transform.position)*resolution);
		//set the Linerenderer length
		line.SetVertexCount (segments);
		
		//Resize the arrays to the number of segments
		segmentPos = new Vector3[segments];
		
		ropeGameObjects = new GameObject[segments];
		ropeRigidbodies = new Rigidbody[segments];
		ropeColliders = new CapsuleCollider[segments];
		ropeJoints = new FixedJoint[segments];
		
		//add first and last position of the LR
		segmentPos[0] = pointA.transform.position;
		// pointA and pointB become the first and last segments themselves, so they receive a
		// rigidbody, collider and joint like the inner segments.
		segmentPos[segments - 1] = pointB.transform.position;
		float stepCount = segments - 1;
		
		// For endpoints at (0,0,0) and (5,0,0) with 12 segments, the step is 5/11 ≈ 0.4545, so
		// segment 11 lands exactly on pointB.
		Vector3 segmentStep = (pointB.transform.position - pointA.transform.position) / stepCount;

		//Loop through all positions
		for (int i = 0; i < segments; i++) {
			Vector3 segmentVector = segmentStep * i + pointA.transform.position;
			segmentPos[i] = segmentVector;
			if(i==0){
				ropeGameObjects[0] = pointA;
			}else if(i == ropeGameObjects.Length - 1){
				ropeGameObjects[ropeGameObjects.Length - 1] = pointB.gameObject;
			} else {
				ropeGameObjects[i] = new GameObject("Joint_" + i);
			}
			AddGameObject(i);
		}
		// Invoke finds Sleep by its name string, so renaming Sleep breaks this call without a
		// compile error.
		Invoke("Sleep", 0.5f);
	}

	private void AddGameObject(int i){
		//make object child and set layer
		ropeGameObjects[i].transform.parent = transform;
		ropeGameObjects[i].layer = gameObject.layer;
		
		//Add Rigidbody
		Rigidbody thisRigidbody = ropeGameObjects[i].AddComponent<Rigidbody>();
		thisRigidbody.drag = ropeDrag;
		thisRigidbody.angularDrag = ropeAngularDrag;
		// Every segment's mass scales with the total segment count: 12 segments give 0.36 each.
		thisRigidbody.mass = ropeGameObjects.Length * 0.03f;
		thisRigidbody.sleepThreshold = 0.2f;
		thisRigidbody.solverIterationCount = iterationCount;
		thisRigidbody.useGravity = true;
		// With X and Y rotation and Z position frozen, segments move only in the XY plane and turn
		// only about Z.
		thisRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
		ropeRigidbodies[i] = thisRigidbody;
		
		//Add Collider
		CapsuleCollider thisCollider = ropeGameObjects[i].AddComponent<CapsuleCollider>();
		thisCollider.radius = colliderRadius;
		thisCollider.height = colliderHeight;
		thisCollider.direction = colliderDirection;
		thisCollider.material = physicMaterial;
		ropeColliders[i] = thisCollider;
		
		//Add joint connect to another joint
		FixedJoint thisJoint = ropeGameObjects[i].AddComponent<FixedJoint>();
		thisJoint.axis = jointAxis;
		thisJoint.anchor = jointAnchor;
		ropeJoints[i] = thisJoint;
		
		//Positioning
		ropeGameObjects[i].transform.position = segmentPos[i];
		// Segment 0 gets no connected body, so its FixedJoint holds it to a fixed point in world
		// space. Every other segment is joined to the one before it.
		if (i == 1) {
			thisJoint.connectedBody = ropeRigidbodies[0];
		} else if (i > 1 && i < ropeGameObjects.Length) {
			thisJoint.connectedBody = ropeRigidbodies[i-1];
		}
		ropeBuilt = true;
	}

	#region Deactivate
	internal void DeactivateRope(){
		ropeActive = false;
		int j = ropeGameObjects.Length;
		for(int i = 0; i < j; i++){
			// Moves segments to the Default layer and raises their mass to count × 0.1, e.g. 1.2
			// for 12 segments.
			ropeGameObjects[i].layer = 0;
			ropeColliders[i].height = 0.5f;
			ropeRigidbodies[i].mass = ropeGameObjects.Length * 0.1f;
		}
		this.StartCoroutine(FadeOut());
	}
	
	IEnumerator FadeOut(){
		// A property block changes the color for this renderer only and leaves the shared material
		// as it is.
		MaterialPropertyBlock matProp = new MaterialPropertyBlock();
		Color matColor = line.sharedMaterial.GetColor("_Color");
		currentFade = 1;
		// After a 1.1 second pause, alpha drops by 0.1 every 0.03 seconds. Float rounding can add
		// one extra step before the value goes below zero.
		yield return new WaitForSeconds(1.1f);
		while (currentFade > 0) {
			if(currentFade > 0){
				currentFade -= 0.1f;
			}
			matProp.Clear();
			matProp.SetColor("_Color", new Color(matColor.r,matColor.g,matColor.b, currentFade));
			line.SetPropertyBlock(matProp);
			yield return new WaitForSeconds(0.03f);
		}
		DeActivate();
	}
	
	void DeActivate(){
		// Stops Update from writing positions, then disables thisTransform's object. Awake sets
		// thisTransform to this object when it is left empty.
		drawRope = false;
		thisTransform.gameObject.SetActive(false);
	}

	#endregion
}
