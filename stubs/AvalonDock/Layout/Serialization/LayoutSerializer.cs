// Stand-in for AvalonDock's LayoutSerializer and XmlLayoutSerializer (Xceed.Wpf.AvalonDock.Layout.Serialization):
// saves the manager's layout to an XML file and restores it, keeping the program's live tool windows and
// documents (matched by ContentId) in the restored layout.
using System.Collections.Generic;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    public abstract class LayoutSerializer
    {
        private readonly DockingManager manager;
        private List<LayoutContent> previousContents = new List<LayoutContent>();

        protected LayoutSerializer(DockingManager manager)
        {
            this.manager = manager;
        }

        public DockingManager Manager
        {
            get { return manager; }
        }

        /// <summary>Remembers the contents of the manager's current layout, so FixupLayout can put them into a new one.</summary>
        protected void StartDeserialization()
        {
            previousContents = LayoutXml.Contents(manager.Layout);
        }

        /// <summary>Forgets the remembered contents once a layout has been restored.</summary>
        protected void EndDeserialization()
        {
            previousContents = new List<LayoutContent>();
        }

        /// <summary>Replaces each content of <paramref name="layout"/> by the remembered live content with its ContentId.</summary>
        protected virtual void FixupLayout(LayoutRoot layout)
        {
            LayoutXml.RestoreContents(layout, previousContents);
        }
    }

    public class XmlLayoutSerializer : LayoutSerializer
    {
        public XmlLayoutSerializer(DockingManager manager)
            : base(manager)
        {
        }

        public void Serialize(string filepath)
        {
            LayoutXml.Write(Manager.Layout, filepath);
        }

        public void Deserialize(string filepath)
        {
            StartDeserialization();
            LayoutRoot layout = LayoutXml.Read(filepath);
            FixupLayout(layout);
            Manager.Layout = layout;
            EndDeserialization();
        }
    }
}
