using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.ZENRIREX.Framework.Presentation
{
    /// <summary>
    /// Builds WPF menu items from the &lt;MenuItem&gt; codons at an add-in tree path.
    /// </summary>
    public static class MenuService
    {
        static MenuService()
        {
            AddInTree.Doozers["MenuItem"] = new MenuItemDoozer();
        }

        /// <summary>
        /// The items at the path, with the items of menu builders put in place of the builders; an
        /// unknown or empty path gives an empty list. The owner is handed to conditions and builders.
        /// </summary>
        public static IList CreateMenuItems(UIElement inputBindingOwner, object owner, string addInTreePath,
            string activationMethod, bool immediatelyExpandMenuBuildersForShortcuts)
        {
            return Expand(AddInTree.BuildItems<object>(addInTreePath, owner, false));
        }

        internal static IList Expand(IEnumerable<object> builtItems)
        {
            List<object> items = new List<object>();
            foreach (object item in builtItems)
            {
                ICollection builderItems = item as ICollection;
                if (builderItems != null)
                {
                    foreach (object builderItem in builderItems)
                    {
                        items.Add(builderItem);
                    }
                }
                else
                {
                    items.Add(item);
                }
            }
            return items;
        }
    }

    /// <summary>
    /// &lt;MenuItem&gt; codons. Attribute type: "Item" (default; class = an AbstractCommand, checkable when
    /// it is an AbstractCheckableMenuCommand), "Menu" (a submenu of the nested codons), "Separator", or
    /// "Builder" (class = an IMenuItemBuilder). Attributes label and tooltip give the texts.
    /// </summary>
    internal sealed class MenuItemDoozer : IDoozer
    {
        public bool HandleConditions
        {
            // Items and submenus follow their conditions while the menu lives.
            get { return true; }
        }

        public object BuildItem(BuildItemArgs args)
        {
            Codon codon = args.Codon;
            string type = codon.Properties["type"];
            if (type == "Separator" || type == "Builder")
            {
                if (Condition.GetFailedAction(codon.Conditions, args.Caller) == ConditionFailedAction.Exclude)
                {
                    return null;
                }
                if (type == "Separator")
                {
                    return new Separator();
                }
                IMenuItemBuilder builder = codon.AddIn.CreateObject(codon.Properties["class"]) as IMenuItemBuilder;
                return builder == null ? null : builder.BuildItems(codon, args.Caller);
            }

            CodonMenuItem menuItem = new CodonMenuItem(codon, args.Caller);
            if (type == "Menu")
            {
                menuItem.SetSubItems(() => MenuService.Expand(args.BuildSubItems<object>()));
            }
            else
            {
                menuItem.SetCommand(codon.AddIn.CreateObject(codon.Properties["class"]) as AbstractCommand);
            }
            menuItem.Update();
            return menuItem;
        }
    }

    /// <summary>
    /// A menu item built from a codon: hidden while an Exclude condition fails, disabled while a
    /// Disable condition fails or its command is not enabled, checked as its command says. The state
    /// is read again whenever the item is shown.
    /// </summary>
    internal sealed class CodonMenuItem : MenuItem
    {
        private readonly Codon codon;
        private readonly object caller;
        private AbstractCommand command;
        private Func<IList> buildSubItems;

        public CodonMenuItem(Codon codon, object caller)
        {
            this.codon = codon;
            this.caller = caller;
            Header = codon.Properties["label"];
            string toolTip = codon.Properties["tooltip"];
            if (toolTip.Length > 0)
            {
                ToolTip = toolTip;
            }
            Loaded += (sender, e) => Update();
        }

        public void SetCommand(AbstractCommand command)
        {
            this.command = command;
        }

        /// <summary>The submenu is built now and again each time it opens, so builders list current items.</summary>
        public void SetSubItems(Func<IList> buildSubItems)
        {
            this.buildSubItems = buildSubItems;
            ItemsSource = buildSubItems();
        }

        public void Update()
        {
            ConditionFailedAction failedAction = Condition.GetFailedAction(codon.Conditions, caller);
            Visibility = failedAction == ConditionFailedAction.Exclude ? Visibility.Collapsed : Visibility.Visible;
            AbstractMenuCommand menuCommand = command as AbstractMenuCommand;
            IsEnabled = failedAction == ConditionFailedAction.Nothing
                && (buildSubItems != null || (command != null && (menuCommand == null || menuCommand.IsEnabled)));
            AbstractCheckableMenuCommand checkable = command as AbstractCheckableMenuCommand;
            if (checkable != null)
            {
                IsChecked = checkable.IsChecked;
            }
        }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            base.OnSubmenuOpened(e);
            if (buildSubItems != null && e.OriginalSource == this)
            {
                ItemsSource = buildSubItems();
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (command != null)
            {
                command.Run();
                Update();
            }
        }
    }
}
