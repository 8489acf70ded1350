/*
 * Builds and runs a physics rope between start and end. It makes a chain of jointed element
 * prefabs from the start body to the end body, with spline nodes under start, some elements and
 * end so a spline mesh follows the chain. Awake reuses a chain left from an earlier build, found
 * by name, or calls Create, which also clears earlier leftovers. While the first element is awake,
 * Update raises the mesh segment count and moves the anchors so the end-to-end gap stays within
 * its limits.
 */
using System.Collections.Generic;
using UnityDebugger;
using UnityEngine;

public class Rope : MonoBehaviour
{
    public bool useHingeJoints;

    public float elementCount = 3f;
    public int segmentCountAwake = 10;
    public bool splineNodeEveryElement = false;
    public float overLength = 0.1f;

    [Tooltip("should this rope adapt its anchors to limit overlength and maximum stretch")]
    public bool limitLength = true;

    public Transform start;
    public Transform end;

    public GameObject elementPrefab;

    private Rigidbody firstElement;
    private Rigidbody startAnchor;
    private Rigidbody endAnchor;
    private Spline spline;
    private SplineMesh splineMesh;
    private float initialDistance;
    private float initialOverlength;
    private bool wasAwake;
    private int initialSegmentCount;
    /// <summary>
    /// This list is not serialized, so it is empty after a reload and Create then finds leftovers
    /// by name.
    /// </summary>
    private List<GameObject> instantiated;
    private SplineAligned aligner;
    private bool initialised;

    private void Awake ()
    {
	    // Without an end there is nothing to build or reuse, so all setup, including initialised,
	    // is skipped.
	    if (end == null) return;
	    
	    startAnchor = start.GetComponentInChildren<Rigidbody>();
	    endAnchor = end.GetComponentInChildren<Rigidbody>();
	    aligner = FindSplineAligned();

	    Transform oldContainer = FindOldContainer();

	    if (oldContainer == null)
	    {
		    // if we don't have an existing one, build a new rope
		    Create();
	    }
	    else
	    {
		    // For a reused chain, the limits are recomputed from the current gap.
		    Vector3 startToEnd = end.position-start.position;
		    initialDistance = startToEnd.magnitude;
		    initialOverlength = initialDistance + initialDistance * overLength;

		    // As in Create, the spline is looked for under the rope first, then under the parent.
		    Transform splineTransform = transform.Find("Spline");
		    spline = (splineTransform != null ? splineTransform : transform.parent.Find("Spline")).GetComponent<Spline>();
		    splineMesh = spline.GetComponent<SplineMesh>();

		    // The container's first child is the first element, whose sleep state Update watches.
		    Transform elementContainer = oldContainer.GetChild(0);

		    // get the physics elements for these
		    firstElement = elementContainer.GetComponent<Rigidbody>();
	    }

	    // Both branches leave splineMesh set; Update restores this count when the rope falls
	    // asleep.
	    initialSegmentCount = splineMesh.segmentCount;
	    initialised = true;
    }

    public void Create ()
    {
	    if (instantiated == null) instantiated = new List<GameObject>(2);
	    
	    if(end == null)
	    {
		    Debugger.LogWarning("Please set end property of Rope "+gameObject.GetPath()+", otherwise I don't know where to build the rope to.", null);
		    return;
	    }

	    // Entries here mean this component built the rope in this session; otherwise leftovers are
	    // looked up by name.
	    if (instantiated.Count > 0)
	    {
		    // destroy all instantiated objects with the idea that we want to build a new rope
		    foreach (GameObject gameObj in instantiated)
		    {
			    if(gameObj != null) DestroyImmediate(gameObj);
		    }
		    instantiated.Clear();
	    } else
	    {
		    if(!initialised)
		    {
			    // maybe we come from OnValidate before Awake, and aligner has not been initialized yet
			    aligner = FindSplineAligned();
		    }
		    Transform oldContainer = FindOldContainer();
		    if (oldContainer != null)
		    {
			    DestroyImmediate(oldContainer.gameObject);
			    
			    Transform oldSplineStartNode = start.Find("Spline Start Node");
			    if (oldSplineStartNode != null) DestroyImmediate(oldSplineStartNode.gameObject);

			    Transform oldSplineEndNode = end.Find("Spline End Node");
			    while (oldSplineEndNode != null)
			    {
				    DestroyImmediate(oldSplineEndNode.gameObject);
				    
				    oldSplineEndNode = end.Find("Spline End Node");
			    }
		    }
	    }
	    
	    Transform splineTransform = transform.Find("Spline");
	    if (splineTransform == null)
	    {
		    splineTransform = transform.parent.Find("Spline");
	    }
	    spline = splineTransform.GetComponent<Spline>();
	    // Nodes are rebuilt from scratch, start node first and end node last, so the spline order
	    // follows the chain.
	    spline.splineNodesArray.Clear();

	    GameObject splineStartNode = spline.AddSplineNode();
	    instantiated.Add(splineStartNode);
	    splineStartNode.name = "Spline Start Node";
	    splineStartNode.transform.SetParent(start, false);

	    splineMesh = spline.GetComponent<SplineMesh>();

	    Vector3 startToEnd = end.position-start.position;
	    initialDistance = startToEnd.magnitude;
	    initialOverlength = initialDistance + initialDistance * overLength;

	    // Example: a gap of 3 with overLength 0.1 gives 3.3, and 3 elements get 1.1 each.
	    float distancePerElement = initialOverlength / elementCount;
	    
	    // Elements are rotated so their local up axis points from start to end.
	    Quaternion rotationToEnd = Quaternion.FromToRotation(Vector3.up, startToEnd.normalized);

	    // The first element's joint hangs on the start's body, and each later one on the element
	    // before it.
	    Rigidbody prevJointBody = start.GetComponentInChildren<Rigidbody>();
	    Vector3 prevEnd = start.position;

	    if(!initialised)
	    {
		    // maybe we come from OnValidate before Awake, and aligner has not been initialized yet
		    aligner = FindSplineAligned();
	    }

	    string ropeName;
	    Transform parent;
	    if (aligner == null)
	    {
		    ropeName = "Physics";
		    parent = transform;
	    }
	    else
	    {
		    ropeName = aligner.transform.name +" Rope Physics";
		    parent = aligner.transform.parent;
	    }

	    GameObject elementContainer = new GameObject(ropeName);
	    elementContainer.transform.SetParent(parent);
	    instantiated.Add(elementContainer);

	    GameObject lastElement = null;
	    for (int i = 0; i < elementCount; i++)
	    {
		    lastElement = Instantiate(elementPrefab, prevEnd, rotationToEnd);
		    lastElement.transform.ScaleY(distancePerElement / 2f);
		    
		    // The first element moves out half a segment and each later one a full segment, so
		    // with 1.1 segments the positions sit at 0.55, 1.65 and 2.75 along the rope.
		    float yOffset = i == 0 ? distancePerElement / 2f : distancePerElement;
		    
		    lastElement.transform.position += yOffset * startToEnd.normalized;
		    prevEnd = lastElement.transform.position;

		    lastElement.GetComponent<Joint>().connectedBody = prevJointBody;
		    prevJointBody = lastElement.GetComponent<Rigidbody>();
		    if(i == 0) firstElement = prevJointBody;

		    lastElement.name = lastElement.name + " ("+i+")";
		    
		    if(i < elementCount-1f)
		    {
			    // The last element never gets a middle node. Otherwise every element gets one, or
			    // only element floor(elementCount/2), which is element 1 for a count of 3.
			    if(splineNodeEveryElement || i == (int)Mathf.Floor(elementCount/2f))
			    {
				    GameObject splineNode = spline.AddSplineNode();
				    splineNode.name = "Spline Node ("+i+")";
				    // Local y is set to 1 before parenting with worldPositionStays false, so the
				    // node ends one unit up the element's local axis.
				    Vector3 splineNodePos = splineNode.transform.localPosition;
				    splineNodePos.y = 1;
				    splineNode.transform.localPosition = splineNodePos;
				    splineNode.transform.SetParent(lastElement.transform, false);
			    }
		    }

		    lastElement.transform.SetParent(elementContainer.transform);
	    }

	    if (lastElement != null)
	    {
		    if (useHingeJoints)
			{
				// The hinge turns about local z and takes the Rigidbody on end itself; the
				// configurable joint below also searches end's children.
				HingeJoint hinge = lastElement.AddComponent<HingeJoint>();
				hinge.axis = new Vector3(0,0,1);
				hinge.connectedBody = end.GetComponent<Rigidbody>();
			}
			else
			{
				// Locking all linear motion pins the last element's local point (0,1,0) to the
				// connected body's origin.
				ConfigurableJoint joint = lastElement.AddComponent<ConfigurableJoint>();
				joint.xMotion = ConfigurableJointMotion.Locked;
				joint.yMotion = ConfigurableJointMotion.Locked;
				joint.zMotion = ConfigurableJointMotion.Locked;
				joint.anchor = new Vector3(0,1,0);
				joint.autoConfigureConnectedAnchor = false;
				joint.connectedAnchor = Vector3.zero;
				joint.connectedBody = end.GetComponentInChildren<Rigidbody>();
			}
		    
		    GameObject splineEndNode = spline.AddSplineNode();
		    splineEndNode.name = "Spline End Node";
		    instantiated.Add(splineEndNode);
		    splineEndNode.transform.SetParent(end, false);
	    }
    }

    private void Update ()
    {
	    if(end == null) return;
		
		// An awake first element means the chain is moving. The higher segment count is set only
		// on the first awake frame.
		if (firstElement != null && !firstElement.IsSleeping())
	    {
		    if(segmentCountAwake > 0 && !wasAwake) splineMesh.segmentCount = segmentCountAwake;
		    wasAwake = true;
		    
		    if (limitLength)
		    {
			    Vector3 ropeVector = end.position - start.position;
			    float distance = ropeVector.magnitude;

			    ropeVector.Normalize();

			    // Check if distance is greater than overlength OR smaller than distance
			    // if so, move the anchorPoints so it's back within the limits
			    float lengthTarget = 0f;
			    // Example: resting gap 3, limit 3.3 and current gap 3.5 give a target of 3.3 and a
			    // delta of 0.1, so each anchor sits 0.1 inward from its transform. A gap of 2.8
			    // gives -0.1 and pushes the anchors outward.
			    if (distance >= initialOverlength)
			    {
				    lengthTarget = initialOverlength;
			    }
			    else if (distance <= initialDistance)
			    {
				    lengthTarget = initialDistance;
			    }

			    if (lengthTarget != 0f)
			    {
				    float availableDistanceDelta = (distance - lengthTarget) / 2;

				    startAnchor.transform.position = start.position + (ropeVector * availableDistanceDelta);
				    endAnchor.transform.position = end.position - (ropeVector * availableDistanceDelta);
			    }
		    }
		    
	    } else {
		    // Runs once each time the rope falls asleep, restoring the segment count read in Awake
		    // and rebuilding the spline.
		    if (wasAwake)
		    {
			    wasAwake = false;
			    if (segmentCountAwake > 0)
			    {
				    splineMesh.segmentCount = initialSegmentCount;
				    spline.UpdateSpline();
			    }
		    }
	    }
    }

    /// <summary>
    /// These lookups must match the names Create gives the container. Without an aligner it is a
    /// child named Physics. Otherwise it is a sibling of the aligner named after it, searched
    /// scene-wide when the aligner is a root object.
    /// </summary>
    private Transform FindOldContainer ()
    {
	    Transform oldContainer = null;

	    if (aligner == null)
	    {
		    oldContainer = transform.Find("Physics");
	    }
	    else
	    {
		    Transform alignerTransform = aligner.transform;

		    if (alignerTransform.parent == null)
		    {
			    GameObject searchResult = GameObject.Find(alignerTransform.name + " Rope Physics");
			    if (searchResult != null) oldContainer = searchResult.transform;
		    }
		    else
		    {
			    oldContainer = alignerTransform.parent.Find(alignerTransform.name + " Rope Physics");
		    }
	    }

	    return oldContainer;
    }
    /// <summary>
    /// Walks up from this object to the root and returns the nearest SplineAligned, or null.
    /// </summary>
    private SplineAligned FindSplineAligned ()
    {		
	    SplineAligned splineAligned = GetComponent<SplineAligned>();
	    Transform parentTransform = transform;
	    while (splineAligned == null && parentTransform.parent != null)
	    {
		    parentTransform = parentTransform.parent;
		    splineAligned = parentTransform.GetComponent<SplineAligned>();
	    }
	    return splineAligned;
    }
}
