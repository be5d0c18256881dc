// Stand-in for the Unity engine's WWWForm: the text fields and binary parts of a form to post.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's WWWForm, this stub only records the parts: it builds no encoded body and has
    /// no data or headers properties.
    /// </summary>
    public class WWWForm
    {
        internal sealed class Part
        {
            public string name;
            public string text;
            public byte[] data;
            public string fileName;
            public string mimeType;
        }

        internal readonly List<Part> parts = new List<Part>();

        public void AddField(string fieldName, string value)
        {
            parts.Add(new Part { name = fieldName, text = value ?? "" });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            parts.Add(new Part
            {
                name = fieldName,
                data = contents ?? new byte[0],
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream"
            });
        }
    }
}
