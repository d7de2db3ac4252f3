using System;
using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// Base of the descriptors, which sit on the GameObject of the component they describe.
    /// </summary>
    public abstract class AbstractHComponentDescriptor : MonoBehaviour, IHComponentDescriptor
    {
        /// <summary>
        /// A gauge needle: the pivot it turns about, and the angles at which it shows the lowest and
        /// highest value of its range.
        /// </summary>
        [Serializable]
        public class Needle
        {
            public Transform Pivot;
            public float minValue;
            public float maxValue;
            public float minAngle;
            public float maxAngle;
        }
    }
}
