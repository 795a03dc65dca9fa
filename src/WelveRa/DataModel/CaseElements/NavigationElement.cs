/*
 * A pose-only case element: position and rotation are read from JSON into the public fields and
 * returned by the getters unchanged.
 */
using System;
using UnityEngine;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// One first-person viewpoint of a case, as stored in NavigationElements.json.
    /// </summary>
    [Serializable]
    public class NavigationElement : INavigationElement
    {
        public Vector3 Position;
        public Quaternion Rotation;

        /// <summary>
        /// Fields keep their defaults, so a Rotation missing from the data stays the all-zero
        /// struct value, not identity.
        /// </summary>
        public NavigationElement()
        {
        }

        public NavigationElement(Vector3 position, Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        public Vector3 GetPosition()
        {
            return Position;
        }

        public Quaternion GetRotation()
        {
            return Rotation;
        }
    }
}
