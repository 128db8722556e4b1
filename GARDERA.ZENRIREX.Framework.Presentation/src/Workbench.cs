using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace GARDERA.ZENRIREX.Framework.Presentation
{
    /// <summary>The program's main window (its workbench).</summary>
    public interface IWorkbench
    {
    }

    /// <summary>The layout that hosts the workbench windows.</summary>
    public interface IWorkbenchLayout
    {
    }

    /// <summary>Builds the workbench and runs it; the program's start calls it.</summary>
    public interface IWorkbenchStartUp
    {
        IWorkbench BuildWorkbench();

        void RunWorkbench(string[] commandLineArgs);
    }

    /// <summary>A window (document or pane) of the workbench that shows view contents.</summary>
    public interface IWorkbenchWindow
    {
        string Title { get; }

        IViewContent ActiveViewContent { get; set; }

        ImageSource Icon { get; set; }

        IList<IViewContent> ViewContents { get; }

        void SwitchView(int viewNumber);

        bool CloseWindow(bool force);

        void SelectWindow();
    }

    /// <summary>A view shown in a workbench window.</summary>
    public interface IViewContent : IDisposable
    {
        object Control { get; }

        string Title { get; }

        string InfoTip { get; }

        IWorkbenchWindow WorkbenchWindow { get; set; }
    }

    /// <summary>The content of a pad (a docked tool pane).</summary>
    public interface IPadContent
    {
        object Control { get; }
    }
}
