/*
 * Moves a node whenever its master FormableNode raises positionUpdated, in one of two modes chosen
 * by factor. A nonzero factor copies the master's world-space movement since Start, scaled by
 * factor. A factor of zero maps the master's height between its limits onto a straight line in
 * local space that ends at targetPosition. Start must run with master set; otherwise nothing is
 * subscribed and the node never moves.
 */
using UnityEngine;

public class ControlledNode : MonoBehaviour {
    public FormableNode master;
	public Terraform masterTerraform { get; private set; } 
	
    public bool lowerLimitIsTarget = true;
    [Tooltip("Node will be moved like the master, but adapted by the factor. If factor == 1 -> transformation exactly as the master. If factor == 0 the settings below will be used")]
    public float factor;

    public Vector3 targetPosition;
    public bool relativeTarget;

    protected SplineSelector selector;
    private Vector3 startPosition;
    private float startHeight, targetHeight;
    private Vector3 initialMasterPosition;
    private Vector3 initialPosition;
    private FormableNode formableNode;

    private void Start() {
        selector = SingletonBehavior<GameController>.Instance.GetComponent<SplineSelector>();
    	formableNode = GetComponent<FormableNode>();
        if(master == null)
            return;
	    masterTerraform = master.splineNode.spline.GetComponent<Terraform>();
		    
        master.positionUpdated.AddListener(CalculateNewPosition);
        initialPosition = transform.position;
        initialMasterPosition = master.transform.position;

        if (factor == 0) {
            if (lowerLimitIsTarget) {
                startHeight = master.limits.yMax;
                targetHeight = master.limits.yMin;
            }
            else {
                startHeight = master.limits.yMin;
                targetHeight = master.limits.yMax;
            }
            // After this step targetPosition is always a local position; with relativeTarget it
            // was given as an offset from the node's starting local position.
            if (relativeTarget)
                targetPosition += transform.localPosition;

            var normalizedStart = Mathf.InverseLerp(startHeight, targetHeight, master.transform.position.y);
            var start2End = targetPosition - transform.localPosition;
            // Extrapolates the line so the node's current position sits at fraction
            // normalizedStart along it. With normalizedStart 0.5 and 2 units left to the target,
            // the full line is 4 units and startPosition lies 2 units behind the node. The == 1
            // case avoids dividing by zero.
            var t1end = normalizedStart == 1 ? start2End.magnitude : start2End.magnitude / (1 - normalizedStart);
            startPosition = transform.localPosition - start2End.normalized * normalizedStart * t1end;
        }
    }

    void CalculateNewPosition() {
        
        bool isFormableNode = false;
        if(CompareTag("Formable Node") && formableNode != null) {
            // A node that the master's Terraform reports as picked is not moved.
            if (masterTerraform.IsPicked(formableNode)) {
                return;
            }
            isFormableNode = true;
        }
        
        if (factor == 0)
            transform.localPosition = Vector3.Lerp(startPosition, targetPosition, Mathf.InverseLerp(startHeight, targetHeight, master.transform.position.y));
        else {
            Vector3 newPos = initialPosition;
            newPos += (master.transform.position - initialMasterPosition) * factor;
            if(isFormableNode)
                formableNode.UpdatePosition(newPos);
            else
                transform.position = newPos;
        }
    }
}
