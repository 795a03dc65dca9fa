/*
 * Holds the text and pose of one label. The public fields are what the JSON is read into and
 * written from, and the IInfoElement getters return them unchanged.
 */
using System;
using UnityEngine;

namespace WelveRa.DataModel.CaseElements
{
    /// <summary>
    /// One info label of a case, as stored in InfoElements.json. The body may hold rich-text markup.
    /// </summary>
    [Serializable]
    public class InfoElement : IInfoElement
    {
        public string Header;
        public string Body;
        /// <summary>
        /// As serialized fields, Position and Rotation appear in the JSON as objects with x, y, z
        /// and, for Rotation, w members.
        /// </summary>
        public Vector3 Position;
        public Quaternion Rotation;

        /// <summary>
        /// Leaves every field at its default until deserialization or direct assignment fills it.
        /// </summary>
        public InfoElement()
        {
        }

        public InfoElement(string header, string body, Vector3 position, Quaternion rotation)
        {
            Header = header;
            Body = body;
            Position = position;
            Rotation = rotation;
        }

        public string GetHeader()
        {
            return Header;
        }

        public string GetBody()
        {
            return Body;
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
