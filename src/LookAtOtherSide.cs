/*
 * Switches between the front and back sets of Twosided road pieces and moves the camera and
 * character across. Start splits the Road-tagged pieces by their front flag and shows the front
 * set. StartTransition flips the shown set at once and starts the camera move. Only when the
 * camera's finishEvent fires does CameraMoved re-enable puzzle input, place the character on the
 * target road and clear IsTransitioning.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Toggles all objects tagged with "Road" if its on the side the camera stands on
/// </summary>
public class LookAtOtherSide : MonoBehaviour {
    public bool IsTransitioning { get; private set; }

    bool lookingAtBack = false;

    List<GameObject> allFrontObjects;
    List<GameObject> allBackObjects;

    MoveOnSpline characterMovement;
    Twosided currentRoad;
    protected Camera camera { get { return Camera.main; } }

    void Start() {
        characterMovement = GameObject.FindWithTag("Character").GetComponent<MoveOnSpline>();

        allFrontObjects = new List<GameObject>();
        allBackObjects = new List<GameObject>();

        GameObject[] roadPieces = GameObject.FindGameObjectsWithTag("Road");

        foreach(GameObject piece in roadPieces) {
            Twosided twosided = piece.GetComponent<Twosided>();
            if(twosided == null)
                continue;
            if(twosided.front)
                allFrontObjects.Add(twosided.gameObject);
            else
                allBackObjects.Add(twosided.gameObject);
        }
        ToggleObjectsVisibility();
    }
    
    public void StartTransition(Twosided to) {
        currentRoad = to;
        IsTransitioning = true;
        MoveCameraTo camScript = camera.GetComponent<MoveCameraTo>();
        camScript.finishEvent.AddListener(CameraMoved);
        // The level's CameraTarget must be a CameraTargetTwoSided, or this cast throws.
        camScript.StartMove(((CameraTargetTwoSided)LevelStats.Instance.CameraTarget).other);
        StartRotation();
    }

    private void StartRotation() {
        lookingAtBack = !lookingAtBack;
        ToggleObjectsVisibility();
    }

    void ToggleObjectsVisibility() {
        foreach(GameObject o in allFrontObjects)
            SetObjectActive(o, !lookingAtBack);
        foreach(GameObject o in allBackObjects)
            SetObjectActive(o, lookingAtBack);
    }

    /// <summary>
    /// Sets all important components active
    /// </summary>
    /// <param name="o">Object.</param>
    /// <param name="active">If set to <c>true</c> active.</param>
    void SetObjectActive(GameObject o, bool active) {
        Twosided twosided = o.GetComponent<Twosided>();
        if(twosided != null)
            twosided.enabled = active;

        Intersector intersector = o.GetComponent<Intersector>();
        if(intersector != null)
            intersector.enabled = active;

        // Only this child's GameObject is deactivated; the piece itself stays active and just has
        // the listed components switched.
        Transform child = o.transform.Find("Collider");
        if(child != null)
            child.gameObject.SetActive(active);

        Renderer r = o.GetComponent<Renderer>();
        if(r != null)
            r.enabled = active;

        // Passing true includes inactive children, so triggers under a deactivated Collider child
        // are still switched.
        TwosidedTrigger[] twosidedZones = o.GetComponentsInChildren<TwosidedTrigger>(true);
        foreach( TwosidedTrigger t in twosidedZones)
            t.enabled = active;
    }

    void CameraMoved() {
        MoveCameraTo camScript = camera.GetComponent<MoveCameraTo>();
        // Removing the listener keeps later transitions from calling this more than once.
        camScript.finishEvent.RemoveListener(CameraMoved);
        SingletonBehavior<GameController>.Instance.EnablePuzzleInput();

        PositionCar();

        IsTransitioning = false;
    }

    void PositionCar() {
        Twosided characterRoad = characterMovement.Spline.GetComponent<Twosided>();


        // Moves the character by the depth gap between the two roads before looking up the nearest
        // parameter on the target spline.
        float zDiff = currentRoad.transform.position.z - characterRoad.transform.position.z;
        Vector3 pos = characterMovement.transform.position;
        pos.z += zDiff;
        Spline spline = currentRoad.GetComponent<Spline>();
        float t = spline.GetClosestPointParam(pos, 3);

        Vector3 offset = characterMovement.CurrentOffset;
        // Negates the z offset, since the character is now seen from the opposite side.
        offset.z *= -1;
        characterMovement.CurrentOffset = offset;

        characterMovement.Set(spline, t);
    }
}
