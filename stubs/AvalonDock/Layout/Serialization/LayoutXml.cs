// Part of the stand-in for AvalonDock's layout serialization (Xceed.Wpf.AvalonDock.Layout.Serialization):
// writes a layout tree as XML, one element per layout type, reads it back, and puts the program's live
// contents back into a layout that was read. It touches no WPF type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    internal static class LayoutXml
    {
        private static readonly string[] RootSections = { "RootPanel", "TopSide", "RightSide", "LeftSide", "BottomSide", "FloatingWindows", "Hidden" };

        internal static void Write(LayoutRoot layout, string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("LayoutRoot");
                foreach (string section in RootSections)
                {
                    // The root panel is written as a LayoutPanel element nested in RootPanel,
                    // whereas AvalonDock writes the panel's attributes and children on RootPanel
                    // itself, so files in the two formats need not read back in each other.
                    writer.WriteStartElement(section);
                    foreach (ILayoutElement child in SectionChildren(layout, section))
                    {
                        WriteElement(writer, child);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        internal static LayoutRoot Read(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlElement rootElement = document.DocumentElement;
            if (rootElement == null || rootElement.Name != "LayoutRoot")
            {
                throw new XmlException("The file holds no LayoutRoot: " + path);
            }
            LayoutRoot layout = new LayoutRoot();
            List<KeyValuePair<LayoutAnchorable, string>> previousPanes = new List<KeyValuePair<LayoutAnchorable, string>>();
            foreach (XmlElement section in rootElement.ChildNodes.OfType<XmlElement>())
            {
                foreach (XmlElement childElement in section.ChildNodes.OfType<XmlElement>())
                {
                    LayoutElement child = ReadElement(childElement, previousPanes);
                    switch (section.Name)
                    {
                        case "RootPanel":
                            layout.RootPanel = (LayoutPanel)child;
                            break;
                        case "FloatingWindows":
                            layout.FloatingWindows.Add((LayoutFloatingWindow)child);
                            break;
                        case "Hidden":
                            layout.Hidden.Add((LayoutAnchorable)child);
                            break;
                        default:
                            SideOf(layout, section.Name).Children.Add((LayoutAnchorGroup)child);
                            break;
                    }
                }
            }
            // A hidden anchorable remembers the named pane it was hidden from, so Show puts it back there.
            foreach (KeyValuePair<LayoutAnchorable, string> entry in previousPanes)
            {
                entry.Key.PreviousContainer = LayoutElement.Descendants(layout).OfType<LayoutAnchorablePane>()
                    .FirstOrDefault(pane => pane.Name == entry.Value);
            }
            return layout;
        }

        /// <summary>Every content (anchorable or document) in the layout.</summary>
        internal static List<LayoutContent> Contents(LayoutRoot layout)
        {
            return LayoutElement.Descendants(layout).OfType<LayoutContent>().ToList();
        }

        /// <summary>
        /// Puts the program's live contents into a layout that was read or built: each content whose ContentId
        /// matches one of <paramref name="previousContents"/> (same kind) is replaced there by that live object,
        /// which takes over the saved layout settings. A document that matches none and has no content is dropped.
        /// </summary>
        internal static void RestoreContents(LayoutRoot layout, IList<LayoutContent> previousContents)
        {
            List<LayoutContent> available = new List<LayoutContent>(previousContents);
            foreach (LayoutContent content in Contents(layout))
            {
                LayoutContent live = available.FirstOrDefault(previous => previous.ContentId != null
                    && previous.ContentId == content.ContentId
                    && (previous is LayoutAnchorable) == (content is LayoutAnchorable));
                if (live == content)
                {
                    available.Remove(live);
                }
                else if (live != null)
                {
                    // The live object itself takes the read object's place here; AvalonDock's
                    // FixupLayout instead keeps the read object and copies Content from the
                    // matching live one into it.
                    available.Remove(live);
                    Replace(content, live);
                    live.CopyLayoutState(content);
                }
                else if (content is LayoutDocument && content.Content == null && content.Parent != null)
                {
                    // AvalonDock hides an unmatched anchorable and closes an unmatched document;
                    // here an unmatched anchorable stays where it was read, and a document is
                    // dropped only when it has no Content.
                    content.Parent.RemoveChild(content);
                }
            }
        }

        private static void Replace(LayoutContent content, LayoutContent live)
        {
            ILayoutContainer parent = content.Parent;
            ILayoutGroup group = parent as ILayoutGroup;
            LayoutRoot root = parent as LayoutRoot;
            LayoutDocumentFloatingWindow floatingWindow = parent as LayoutDocumentFloatingWindow;
            if (group != null)
            {
                int index = group.IndexOfChild(content);
                group.RemoveChild(content);
                group.InsertChild(index, live);
            }
            else if (root != null)
            {
                int index = root.Hidden.IndexOf((LayoutAnchorable)content);
                root.Hidden.RemoveAt(index);
                root.Hidden.Insert(index, (LayoutAnchorable)live);
            }
            else if (floatingWindow != null)
            {
                floatingWindow.RootDocument = (LayoutDocument)live;
            }
        }

        private static IEnumerable<ILayoutElement> SectionChildren(LayoutRoot layout, string section)
        {
            switch (section)
            {
                case "RootPanel":
                    return layout.RootPanel == null ? Enumerable.Empty<ILayoutElement>() : new ILayoutElement[] { layout.RootPanel };
                case "FloatingWindows":
                    return layout.FloatingWindows;
                case "Hidden":
                    return layout.Hidden;
                default:
                    return SideOf(layout, section).Children;
            }
        }

        private static LayoutAnchorSide SideOf(LayoutRoot layout, string section)
        {
            switch (section)
            {
                case "TopSide":
                    return layout.TopSide;
                case "RightSide":
                    return layout.RightSide;
                case "LeftSide":
                    return layout.LeftSide;
                case "BottomSide":
                    return layout.BottomSide;
                default:
                    throw new XmlException("Unknown layout section: " + section);
            }
        }

        private static void WriteElement(XmlWriter writer, ILayoutElement element)
        {
            // A program's subclass (a tool window deriving from LayoutAnchorable) is written as its layout type.
            Type type = element.GetType();
            while (type.Assembly != typeof(LayoutElement).Assembly)
            {
                type = type.BaseType;
            }
            writer.WriteStartElement(type.Name);

            ILayoutOrientableElement orientable = element as ILayoutOrientableElement;
            if (orientable != null)
            {
                writer.WriteAttributeString("Orientation", orientable.OrientationText);
            }
            ILayoutPositionableElement positionable = element as ILayoutPositionableElement;
            if (positionable != null)
            {
                // Of the minimum sizes only DockMinWidth is kept here, while AvalonDock's layout
                // files also carry DockMinHeight.
                writer.WriteAttributeString("DockWidth", positionable.DockWidthText);
                writer.WriteAttributeString("DockHeight", positionable.DockHeightText);
                writer.WriteAttributeString("DockMinWidth", Text(positionable.DockMinWidth));
            }
            LayoutAnchorablePane pane = element as LayoutAnchorablePane;
            if (pane != null && pane.Name != null)
            {
                writer.WriteAttributeString("Name", pane.Name);
            }
            LayoutContent content = element as LayoutContent;
            if (content != null)
            {
                WriteContent(writer, content);
            }

            ILayoutContainer container = element as ILayoutContainer;
            if (container != null)
            {
                foreach (ILayoutElement child in container.Children)
                {
                    WriteElement(writer, child);
                }
            }
            writer.WriteEndElement();
        }

        private static void WriteContent(XmlWriter writer, LayoutContent content)
        {
            // No floating position or size is written here, unlike AvalonDock, whose layout files
            // keep FloatingLeft, FloatingTop, FloatingWidth and FloatingHeight for each content.
            if (content.Title != null)
            {
                writer.WriteAttributeString("Title", content.Title);
            }
            if (content.ContentId != null)
            {
                writer.WriteAttributeString("ContentId", content.ContentId);
            }
            writer.WriteAttributeString("IsSelected", Text(content.IsSelected));
            writer.WriteAttributeString("CanClose", Text(content.CanClose));
            writer.WriteAttributeString("CanFloat", Text(content.CanFloat));
            LayoutAnchorable anchorable = content as LayoutAnchorable;
            if (anchorable != null)
            {
                writer.WriteAttributeString("CanHide", Text(anchorable.CanHide));
                writer.WriteAttributeString("CanAutoHide", Text(anchorable.CanAutoHide));
                writer.WriteAttributeString("AutoHideWidth", Text(anchorable.AutoHideWidth));
                writer.WriteAttributeString("AutoHideHeight", Text(anchorable.AutoHideHeight));
                // A previous container is written only for a pane that has a Name, by that name;
                // AvalonDock writes PreviousContainerId with the pane's Id instead.
                LayoutAnchorablePane previousPane = anchorable.PreviousContainer as LayoutAnchorablePane;
                if (previousPane != null && previousPane.Name != null)
                {
                    writer.WriteAttributeString("PreviousContainer", previousPane.Name);
                    writer.WriteAttributeString("PreviousIndex", Text(anchorable.PreviousIndex));
                }
            }
        }

        private static LayoutElement ReadElement(XmlElement element, List<KeyValuePair<LayoutAnchorable, string>> previousPanes)
        {
            LayoutElement layoutElement = Create(element.Name);

            ILayoutOrientableElement orientable = layoutElement as ILayoutOrientableElement;
            if (orientable != null && element.HasAttribute("Orientation"))
            {
                orientable.OrientationText = element.GetAttribute("Orientation");
            }
            ILayoutPositionableElement positionable = layoutElement as ILayoutPositionableElement;
            if (positionable != null)
            {
                if (element.HasAttribute("DockWidth"))
                {
                    positionable.DockWidthText = element.GetAttribute("DockWidth");
                }
                if (element.HasAttribute("DockHeight"))
                {
                    positionable.DockHeightText = element.GetAttribute("DockHeight");
                }
                positionable.DockMinWidth = ReadDouble(element, "DockMinWidth", positionable.DockMinWidth);
            }
            LayoutAnchorablePane pane = layoutElement as LayoutAnchorablePane;
            if (pane != null && element.HasAttribute("Name"))
            {
                pane.Name = element.GetAttribute("Name");
            }
            LayoutContent content = layoutElement as LayoutContent;
            if (content != null)
            {
                ReadContent(element, content, previousPanes);
            }

            foreach (XmlElement childElement in element.ChildNodes.OfType<XmlElement>())
            {
                LayoutElement child = ReadElement(childElement, previousPanes);
                ILayoutGroup group = layoutElement as ILayoutGroup;
                if (group != null)
                {
                    group.InsertChild(int.MaxValue, child);
                }
                else if (layoutElement is LayoutAnchorableFloatingWindow)
                {
                    ((LayoutAnchorableFloatingWindow)layoutElement).RootPanel = (LayoutAnchorablePaneGroup)child;
                }
                else if (layoutElement is LayoutDocumentFloatingWindow)
                {
                    ((LayoutDocumentFloatingWindow)layoutElement).RootDocument = (LayoutDocument)child;
                }
                else
                {
                    throw new XmlException(element.Name + " cannot hold " + childElement.Name);
                }
            }
            return layoutElement;
        }

        private static void ReadContent(XmlElement element, LayoutContent content, List<KeyValuePair<LayoutAnchorable, string>> previousPanes)
        {
            if (element.HasAttribute("Title"))
            {
                content.Title = element.GetAttribute("Title");
            }
            if (element.HasAttribute("ContentId"))
            {
                content.ContentId = element.GetAttribute("ContentId");
            }
            content.CanClose = ReadBool(element, "CanClose", content.CanClose);
            content.CanFloat = ReadBool(element, "CanFloat", content.CanFloat);
            LayoutAnchorable anchorable = content as LayoutAnchorable;
            if (anchorable != null)
            {
                anchorable.CanHide = ReadBool(element, "CanHide", anchorable.CanHide);
                anchorable.CanAutoHide = ReadBool(element, "CanAutoHide", anchorable.CanAutoHide);
                anchorable.AutoHideWidth = ReadDouble(element, "AutoHideWidth", anchorable.AutoHideWidth);
                anchorable.AutoHideHeight = ReadDouble(element, "AutoHideHeight", anchorable.AutoHideHeight);
                if (element.HasAttribute("PreviousContainer"))
                {
                    anchorable.PreviousIndex = (int)ReadDouble(element, "PreviousIndex", 0);
                    previousPanes.Add(new KeyValuePair<LayoutAnchorable, string>(anchorable, element.GetAttribute("PreviousContainer")));
                }
            }
            // Selected while still outside any pane, so reading a later sibling does not clear it.
            content.IsSelected = ReadBool(element, "IsSelected", false);
        }

        private static LayoutElement Create(string name)
        {
            switch (name)
            {
                case "LayoutPanel":
                    return new LayoutPanel();
                case "LayoutAnchorablePaneGroup":
                    return new LayoutAnchorablePaneGroup();
                case "LayoutAnchorablePane":
                    return new LayoutAnchorablePane();
                case "LayoutDocumentPaneGroup":
                    return new LayoutDocumentPaneGroup();
                case "LayoutDocumentPane":
                    return new LayoutDocumentPane();
                case "LayoutAnchorable":
                    return new LayoutAnchorable();
                case "LayoutDocument":
                    return new LayoutDocument();
                case "LayoutAnchorGroup":
                    return new LayoutAnchorGroup();
                case "LayoutAnchorableFloatingWindow":
                    return new LayoutAnchorableFloatingWindow();
                case "LayoutDocumentFloatingWindow":
                    return new LayoutDocumentFloatingWindow();
                default:
                    throw new XmlException("Unknown layout element: " + name);
            }
        }

        private static string Text(bool value)
        {
            return value ? "True" : "False";
        }

        private static string Text(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static bool ReadBool(XmlElement element, string name, bool defaultValue)
        {
            return element.HasAttribute(name) ? bool.Parse(element.GetAttribute(name)) : defaultValue;
        }

        private static double ReadDouble(XmlElement element, string name, double defaultValue)
        {
            return element.HasAttribute(name) ? double.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture) : defaultValue;
        }
    }
}
