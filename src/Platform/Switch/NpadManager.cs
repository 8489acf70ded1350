/*
 * Holds inspector settings for the controller pads in a single behaviour: accepted controller
 * types and ids, handheld and Joy-Con hold modes, gyro drift handling, an orientation filter size
 * and the calibration rest time. Other code reads the ids through ControllerIds and can listen to
 * controllersChanged.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Platform.Switch {
    public class NpadManager : SingletonBehavior<NpadManager> {

        const int MAX_SIXAXISSENSOR_STATES = 16;

        [FlagField]
        [SerializeField]
        ControllerType controllerTypes;

        /// <summary>
        /// Defaults to the handheld slot plus the first player slot.
        /// </summary>
        [SerializeField]
        ControllerId[] controllerIds = {
            ControllerId.Handheld, ControllerId.No1
        };

        [SerializeField]
        HandheldMode handheldActivationMode;

        [SerializeField]
        JoyHoldType joyHoldType;

        [SerializeField]
        private bool allowDualToFullKeyFallback = false;

        [SerializeField]
        GyroDriftMode driftMode = GyroDriftMode.Standard;

        [Range(1, 16)]
        public int orientationFilterSize = 5;

        public UnityEvent controllersChanged;

        /// <summary>
        /// Returns the serialized array itself, not a copy, so a caller changing an element changes
        /// the manager's list.
        /// </summary>
        public ControllerId[] ControllerIds {
            get { return controllerIds; }
        }

        public float calibrationRestTime = 1.0f;

        public Sprite joyConIdButtonL;
        public Sprite joyConIdButtonR;
    }
}
