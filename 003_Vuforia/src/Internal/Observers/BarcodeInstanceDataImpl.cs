/*
 * Holds one barcode instance as an immutable struct: the id, type, text and outline vertices given
 * to the constructor are returned unchanged through the BarcodeInstanceData properties.
 */
using UnityEngine;

namespace Vuforia.Internal.Observers
{
    using Utility;
    using System.Collections.Generic;
    using Vuforia.Utility.ExtensionMethods;

    readonly struct BarcodeInstanceDataImpl : BarcodeInstanceData
    {
        readonly int mId;
        readonly string mText;
        readonly Vector3[] mVertices;
        readonly BarcodeBehaviour.BarcodeType mType;

        public BarcodeInstanceDataImpl(int id, BarcodeBehaviour.BarcodeType type, string text, Vector3[] vertices)
        {
            mId = id;
            mType = type;
            mText = text;
            mVertices = vertices;
        }

        public int Id => mId;
        public BarcodeBehaviour.BarcodeType BarcodeType => mType;
        public string Text => mText;
        /// <summary>
        /// This is the array passed to the constructor itself, so a change to its elements shows in
        /// every copy of the struct.
        /// </summary>
        public Vector3[] OutlineVertices => mVertices;
    }
}
