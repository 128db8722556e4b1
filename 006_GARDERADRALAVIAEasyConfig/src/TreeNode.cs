using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Generic node keyed by a Uri, whose children are built from Uri path segments.
    /// </summary>
    public class TreeNode
    {
        /// <summary>
        /// A null object indicating "no node present" that can be passed
        /// to other <see cref="TreeNode"/> instances where a <see cref="TreeNode"/> instance is required.
        /// </summary>
        public static readonly TreeNode Null = new NullNode();

        /// <summary>
        /// Gets the id of this node, which is typically an Uri instance identifying a item in the project.
        /// </summary>
        public Uri NodeId { get; private set; }

        /// <summary>
        /// Gets or sets the text to be displayed in the GUI.
        /// </summary>
        public string NodeText { get; set; }

        /// <summary>
        /// Gets the collection of child nodes.
        /// </summary>
        public List<TreeNode> Children { get; private set; }

        /// <summary>
        /// Initializes an instance with the specified id for those node doesn't need ot display the node text in the GUI.
        /// </summary>
        public TreeNode(Uri id)
        {
            NodeId = id;
            Children = new List<TreeNode>();
        }

        /// <summary>
        /// Initialize an instance with the specified id and text.
        /// </summary>
        public TreeNode(Uri id, string nodeText) : this(id)
        {
            NodeText = nodeText;
            // Repeats the list assignment already made by this(id); it has no further effect.
            Children = new List<TreeNode>();
        }

        public void GenerateDescendants(Uri uri)
        {
            GenerateDescendants(this, uri);
        }

        private void GenerateDescendants(TreeNode root, Uri uri)
        {
            // Segments of the Uri relative to the root; an empty first segment means the target
            // has been reached.
            string[] firstNames = root.NodeId.MakeRelativeUri(uri).Segments;
            if (string.IsNullOrWhiteSpace(firstNames.First())) { return; }

            Uri firstUri = root.NodeId.CreateUriBasedSelf(firstNames.First());
            TreeNode firstNode = null;
            foreach (var child in root.Children)
            {
                // Compares by Uri equality, so an existing child with the same Uri is reused and
                // never duplicated.
                if (firstUri == child.NodeId)
                {
                    firstNode = child;
                    break;
                }
            }

            if (firstNode == null)
            {
                firstNode = new TreeNode(firstUri, firstNames.First());
                root.Children.Add(firstNode);
            }

            // Recurses with the full target Uri; each step makes it relative to the deeper node
            // again.
            GenerateDescendants(firstNode, uri);
        }
        
        private class NullNode : TreeNode
        {
            /// <summary>
            /// Built from an empty Uri string as a marker; its members are not meant to be used.
            /// </summary>
            public NullNode() : base(new Uri(string.Empty))
            {
                
            }
        }
    }
}
