/*
 * Enumerates a native node list, such as a node's children, wrapping each element in a GLTFNode.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    // Represents a collect of GLTF nodes
    class GLTFNodes : IEnumerable<GLTFNode>
    {
        internal IEnumerable<GLTFNode> Nodes
        {
            get { return mNodes ?? GetNodes(); }
        }

        private List<GLTFNode> mNodes;

        private IntPtr mNativeNodes = IntPtr.Zero;

        internal GLTFNodes(IntPtr nativeNodes)
        {
            mNativeNodes = nativeNodes;
        }

        /// <summary>
        /// Works as an iterator: the list is cached in mNodes only after a full enumeration, so an
        /// enumeration stopped early leaves mNodes null and the next one reads from native again.
        /// </summary>
        private IEnumerable<GLTFNode> GetNodes()
        {
            List<GLTFNode> nodes = new List<GLTFNode>();
            int numNodes = GetNumNodes();
            for (int i = 0; i < numNodes; i++)
            {
                GLTFNode node = GetNode(i);
                nodes.Add(node);
                yield return node;
            }

            mNodes = nodes;
        }

        private int GetNumNodes()
        {
            int nodeListCount;
            // A failed size query gives no nodes.
            if (VuCesiumTiles.csNodeListGetSize(mNativeNodes, out nodeListCount) != CsResult.OK)
            {
                Log.Error("Unable to get the number of nodes in the node list");
                return 0;
            }

            return nodeListCount;
        }

        private GLTFNode GetNode(int index)
        {
            IntPtr nativeNode;
            // A failed lookup puts a null entry in the sequence rather than skipping it.
            if (VuCesiumTiles.csNodeListGetElement(mNativeNodes, index, out nativeNode) != CsResult.OK)
            {
                Log.Error("Unable to get node with index {0}", index);
                return null;
            }

            return new GLTFNode(nativeNode);
        }

        public IEnumerator<GLTFNode> GetEnumerator()
        {
            return Nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
