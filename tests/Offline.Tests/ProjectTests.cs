/*
 * Drives Project through folders and config files on disk, then checks each result against a
 * reopened project. Project raises CreatingFile and OpeningFile for each file it makes or reads,
 * and the two handlers here answer with a Uri: a new file is built from the package and saved, and
 * an existing file is opened. A file whose Uri comes back null stays in the project as invalid.
 * Tree flattens a project into sorted "file" and "folder" lines, so two projects compare as plain
 * string arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace Offline.Tests
{
    /// <summary>
    /// A project and the folders and config files in it, through Project (what
    /// OfflineConfig/OpenedProject hand the commands' work to; both build WPF tree nodes, which
    /// Mono cannot load). The project's file events are answered as OfflineConfig answers them:
    /// a created file is made from the installed package and saved, an opened file is read back.
    /// </summary>
    public class ProjectTests
    {
        private static void OnCreatingFile(object sender, CreateFileEventArgs args)
        {
            // The cast assumes the FileInfo that AddConfigFile passes on is the DeviceModelInfo it
            // was given; the file is saved before its Uri is handed back.
            var file = new OpenedConfigFile((DeviceModelInfo)args.FileInfo, args.FilePath);
            file.OfflineDevice.SaveConfig(file.OfflineDevice.FilePath);
            args.FileUri = file.FileUri;
        }

        private static void OnOpeningFile(object sender, OpenFileEventArgs args)
        {
            try
            {
                // Any failure while opening leaves FileUri null; A_file_that_no_longer_opens...
                // shows such a file kept as invalid.
                args.FileUri = new OpenedConfigFile(args.FilePath).FileUri;
            }
            catch (Exception)
            {
                args.FileUri = null;
            }
        }

        private static Project NewProject(string name)
        {
            // Every project gets its own folder, so file names never clash between tests.
            var project = new Project(PackageRoot.NewFolder(), "1.0", name);
            project.CreatingFile += OnCreatingFile;
            project.OpeningFile += OnOpeningFile;
            return project;
        }

        private static string[] Tree(Project project)
        {
            // The default OrderBy string comparer sorts the lines, so "file ..." lines come before
            // "folder ..." lines.
            return project.ConfigFiles.Select(f => "file " + f.PathInProject)
                          .Concat(project.ConfigFolders.Select(f => "folder " + f.PathInProject))
                          .OrderBy(s => s).ToArray();
        }

        [Fact]
        public void Project_with_a_folder_and_two_config_files_reopens_with_the_same_tree()
        {
            var project = NewProject("P1");
            var model = PackageRoot.PackageModel();
            project.AddFolder("F1");
            project.AddFolder("Empty");
            project.AddConfigFile(Path.Combine("F1", "C1.ecfg"), model);
            project.AddConfigFile("C2.ecfg", model);

            // The project file is the project name plus Project.FileExtension, in the root folder.
            Assert.True(File.Exists(Path.Combine(project.RootDirectory, "P1" + Project.FileExtension)));
            Assert.True(File.Exists(Path.Combine(project.RootDirectory, "F1", "C1.ecfg")));
            // A folder holding a file is known through the file; only the empty one is listed.
            Assert.Equal(new[] { "file C2.ecfg", "file " + Path.Combine("F1", "C1.ecfg"), "folder Empty" }, Tree(project));

            // Open reads the tree back and raises OpeningFile once per file through the handler it
            // is given.
            var reopened = Project.Open(project.ProjectFilePath, OnOpeningFile);
            Assert.Equal("P1", reopened.Name);
            Assert.Equal(Tree(project), Tree(reopened));
            // Every file opened through OnOpeningFile without error, so all of them are valid.
            Assert.All(reopened.ConfigFiles, f => Assert.True(f.IsFileValid));
        }

        [Fact]
        public void A_renamed_project_reopens_under_its_new_name()
        {
            var project = NewProject("P8");
            project.AddConfigFile("C1.ecfg", PackageRoot.PackageModel());
            File.WriteAllText(Path.Combine(project.RootDirectory, "Taken" + Project.FileExtension), "another project");
            // OpenedProject as OfflineConfig holds it, its WPF tree node left out.
            var opened = (OpenedProject)FormatterServices.GetUninitializedObject(typeof(OpenedProject));
            // GetUninitializedObject runs no constructor, so the Project property is set through
            // reflection; RenameProject works only through it.
            typeof(OpenedProject).GetProperty("Project").SetValue(opened, project, null);

            opened.RenameProject("Renamed");

            string renamed = Path.Combine(project.RootDirectory, "Renamed" + Project.FileExtension);
            // Renaming moves the project file; no file remains under the old name.
            Assert.False(File.Exists(Path.Combine(project.RootDirectory, "P8" + Project.FileExtension)));
            var reopened = Project.Open(renamed, OnOpeningFile);
            Assert.Equal("Renamed", reopened.Name);
            Assert.Equal(Tree(project), Tree(reopened));
            // Later changes go to the renamed file.
            project.AddFolder("F");
            // Changes made after the rename are written into the renamed project file.
            Assert.NotNull(Project.Open(renamed, OnOpeningFile).FindConfigFolder("F"));

            // A name another file holds is refused; the project keeps its name and file.
            Assert.ThrowsAny<IOException>(() => opened.RenameProject("Taken"));
            // The refused rename leaves the name, the other project's file and the renamed file
            // all as they were.
            Assert.Equal("Renamed", project.Name);
            Assert.Equal("another project", File.ReadAllText(Path.Combine(project.RootDirectory, "Taken" + Project.FileExtension)));
            Assert.True(File.Exists(renamed));
        }

        [Fact]
        public void A_file_that_no_longer_opens_stays_in_the_reopened_project_as_invalid()
        {
            var project = NewProject("P2");
            project.AddConfigFile("C1.ecfg", PackageRoot.PackageModel());
            // "<Config/>" is valid XML but not a config file that opens, so OnOpeningFile reports
            // a null Uri.
            File.WriteAllText(Path.Combine(project.RootDirectory, "C1.ecfg"), "<Config/>");

            var reopened = Project.Open(project.ProjectFilePath, OnOpeningFile);

            Assert.False(reopened.ConfigFiles.Single().IsFileValid);
        }

        [Fact]
        public void Folders_are_copied_moved_renamed_and_deleted_with_their_files()
        {
            var project = NewProject("P3");
            project.AddFolder("A");
            project.AddFolder("B");
            project.AddConfigFile(Path.Combine("A", "C1.ecfg"), PackageRoot.PackageModel());

            // Copy A into B, then again: the second copy gets a free name.
            project.CopyFolderTo("A", "B");
            // B already holds A, so the second copy is placed as "A_1".
            project.CopyFolderTo("A", "B");
            Assert.True(File.Exists(Path.Combine(project.RootDirectory, "B", "A", "C1.ecfg")));
            Assert.NotNull(project.FindConfigFile(Path.Combine("B", "A_1", "C1.ecfg")));
            // B holds files, so it is known only through them and not listed as a folder.
            Assert.Null(project.FindConfigFolder("B"));

            // Cut and paste: A moves under B as A_2, its file entry follows.
            project.PutInClipboard(new ProjectItemClipboard(ProjectItemClipboard.EditOperation.Cut, new ConfigFolder("A")));
            // A and A_1 already exist in B, so the moved folder becomes A_2; the full new path is
            // returned.
            string moved = project.MoveFolder("A", "B");
            Assert.Equal(Path.Combine(project.RootDirectory, "B", "A_2"), moved);
            Assert.False(Directory.Exists(Path.Combine(project.RootDirectory, "A")));
            Assert.NotNull(project.FindConfigFile(Path.Combine("B", "A_2", "C1.ecfg")));
            // The cut item is gone from its place, so the clipboard is emptied.
            Assert.Null(project.Clipboard);

            project.RenameFolder(Path.Combine("B", "A_2"), "R");
            Assert.NotNull(project.FindConfigFile(Path.Combine("B", "R", "C1.ecfg")));
            // B already holds A, so renaming B\R to "A" is refused.
            Assert.Throws<ProjectManagementException>(() => project.RenameFolder(Path.Combine("B", "R"), "A"));

            // Deleting B removes its files from disk and from the saved project, as the reopen
            // shows.
            project.DeleteFolder("B");
            Assert.Empty(project.ConfigFiles);
            Assert.False(Directory.Exists(Path.Combine(project.RootDirectory, "B")));
            Assert.Empty(Project.Open(project.ProjectFilePath, OnOpeningFile).ConfigFiles);
        }

        [Fact]
        public void A_folder_whose_files_are_deleted_or_moved_away_stays_in_the_project()
        {
            var project = NewProject("P10");
            var model = PackageRoot.PackageModel();
            project.AddFolder("B");
            project.AddFolder(Path.Combine("B", "A"));
            project.AddConfigFile(Path.Combine("B", "A", "C1.ecfg"), model);
            project.AddFolder("D");
            project.AddFolder(Path.Combine("D", "E"));
            project.AddConfigFile(Path.Combine("D", "E", "C2.ecfg"), model);

            project.DeleteFolder(Path.Combine("B", "A"));
            // An empty string as the target moves D\E to the root.
            project.MoveFolder(Path.Combine("D", "E"), string.Empty);

            var reopened = Project.Open(project.ProjectFilePath, OnOpeningFile);
            // B and D lost their only files but stay in the project as empty folders.
            Assert.NotNull(reopened.FindConfigFolder("B"));
            Assert.NotNull(reopened.FindConfigFolder("D"));
            Assert.NotNull(reopened.FindConfigFile(Path.Combine("E", "C2.ecfg")));
        }

        [Fact]
        public void Config_files_are_copied_moved_renamed_exported_and_deleted()
        {
            var project = NewProject("P4");
            project.AddFolder("A");
            project.AddConfigFile("C1.ecfg", PackageRoot.PackageModel());

            // A holds no C1.ecfg, so the copy keeps its name; the full new path is returned.
            string copy = project.CopyConfigFileTo("C1.ecfg", "A");
            Assert.Equal(Path.Combine(project.RootDirectory, "A", "C1.ecfg"), copy);
            // Pasting a copy next to its source gives "name(1)".
            Assert.Equal(Path.Combine(project.RootDirectory, "C1(1).ecfg"), project.CopyConfigFileTo("C1.ecfg", string.Empty));
            // A missing source gives null, not an exception.
            Assert.Null(project.CopyConfigFileTo("Missing.ecfg", "A"));

            project.RenameConfigFile(Path.Combine("A", "C1.ecfg"), "C9.ecfg");
            Assert.True(File.Exists(Path.Combine(project.RootDirectory, "A", "C9.ecfg")));
            // Renaming to a name already in the same folder is refused.
            Assert.Throws<ProjectManagementException>(() => project.RenameConfigFile("C1(1).ecfg", "C1.ecfg"));

            // Cut A\C9 and paste at the root: A is empty again and listed as a folder.
            project.MoveConfigFile(Path.Combine("A", "C9.ecfg"), string.Empty);
            Assert.NotNull(project.FindConfigFile("C9.ecfg"));
            // A holds no files once C9 has moved out, so it is listed as a folder again.
            Assert.NotNull(project.FindConfigFolder("A"));

            string outside = PackageRoot.NewFolder();
            Assert.True(project.ExportConfigFile("C9.ecfg", outside));
            Assert.True(File.Exists(Path.Combine(outside, "C9.ecfg")));
            // An exported file is not added to the project.
            Assert.Equal(3, project.ConfigFiles.Count);

            project.DeleteConfigFile("C9.ecfg");
            Assert.False(File.Exists(Path.Combine(project.RootDirectory, "C9.ecfg")));
            // The reopened tree has neither the deleted file nor its entry.
            Assert.Equal(new[] { "file C1(1).ecfg", "file C1.ecfg", "folder A" }, Tree(Project.Open(project.ProjectFilePath, OnOpeningFile)));
        }

        [Fact]
        public void Export_onto_an_existing_file_asks_and_cancel_stops()
        {
            var project = NewProject("P5");
            project.AddConfigFile("C1.ecfg", PackageRoot.PackageModel());
            string outside = PackageRoot.NewFolder();
            File.WriteAllText(Path.Combine(outside, "C1.ecfg"), "old");
            var option = OverWriteFileOption.No;
            // The handler reads the captured variable, so each later assignment changes the
            // answer: No returns false and leaves the file, Cancel throws, Yes overwrites it.
            project.OverWritingFile += (s, a) => a.Option = option;

            Assert.False(project.ExportConfigFile("C1.ecfg", outside));
            Assert.Equal("old", File.ReadAllText(Path.Combine(outside, "C1.ecfg")));
            option = OverWriteFileOption.Cancel;
            Assert.Throws<OperationCanceledException>(() => project.ExportConfigFile("C1.ecfg", outside));
            option = OverWriteFileOption.Yes;
            Assert.True(project.ExportConfigFile("C1.ecfg", outside));
            Assert.NotEqual("old", File.ReadAllText(Path.Combine(outside, "C1.ecfg")));
        }

        [Fact]
        public void A_project_holds_at_most_one_hundred_config_files()
        {
            // The handlers only write an empty file and return a fixed config-file Uri, which is
            // enough to fill the project without any package.
            var project = new Project(PackageRoot.NewFolder(), "1.0", "P6");
            project.CreatingFile += (s, a) =>
            {
                File.WriteAllText(a.FilePath, string.Empty);
                a.FileUri = new Uri(new UriHost(Uri.UriHostKind.ConfigFile));
            };
            project.OpeningFile += (s, a) => a.FileUri = new Uri(new UriHost(Uri.UriHostKind.ConfigFile));
            // ConfigFilesCountUpperLimit is 100 here (C0 to C99), per the test name.
            for (int i = 0; i < Project.ConfigFilesCountUpperLimit; i++)
            {
                project.AddConfigFile(string.Format("C{0}.ecfg", i), null);
            }

            // At the limit, adding, copying and importing are all refused alike.
            Assert.Throws<ProjectManagementException>(() => project.AddConfigFile("C100.ecfg", null));
            Assert.Throws<ProjectManagementException>(() => project.CopyConfigFileTo("C0.ecfg", string.Empty));
            string outside = PackageRoot.NewFolder();
            File.WriteAllText(Path.Combine(outside, "X.ecfg"), string.Empty);
            Assert.Throws<ProjectManagementException>(() => project.ImportConfigFile(Path.Combine(outside, "X.ecfg"), string.Empty));
            // The handler leaves FileUri unset, and all 100 entries are still read back.
            Assert.Equal(Project.ConfigFilesCountUpperLimit, Project.Open(project.ProjectFilePath, (s, a) => { }).ConfigFiles.Count);

            project.DeleteConfigFile("C0.ecfg");
            // Deleting one file frees the slot the import then takes.
            project.ImportConfigFile(Path.Combine(outside, "X.ecfg"), string.Empty);
            Assert.NotNull(project.FindConfigFile("X.ecfg"));
        }

        [Fact]
        public void Folders_are_imported_with_their_config_files_and_exported_under_a_free_name()
        {
            var project = NewProject("P7");
            project.AddConfigFile("C1.ecfg", PackageRoot.PackageModel());
            string outside = PackageRoot.NewFolder();
            string source = Path.Combine(outside, "Src");
            Directory.CreateDirectory(Path.Combine(source, "Sub"));
            Directory.CreateDirectory(Path.Combine(source, "Void"));
            File.Copy(Path.Combine(project.RootDirectory, "C1.ecfg"), Path.Combine(source, "Sub", "S1.ecfg"));
            // The source has a config file in Sub, an empty Void folder and a file that is not a
            // config file.
            File.WriteAllText(Path.Combine(source, "notes.txt"), "not a config file");

            project.ImportFolder(source, string.Empty);

            // The imported file opens as valid. Sub holds a file, so it is not listed as a folder,
            // while the empty Void is; notes.txt is not copied.
            Assert.True(project.FindConfigFile(Path.Combine("Src", "Sub", "S1.ecfg")).IsFileValid);
            Assert.NotNull(project.FindConfigFolder(Path.Combine("Src", "Void")));
            Assert.Null(project.FindConfigFolder(Path.Combine("Src", "Sub")));
            Assert.False(File.Exists(Path.Combine(project.RootDirectory, "Src", "notes.txt")));

            // outside already holds Src, so the export is written under the free name Src_1, with
            // the empty Void folder kept.
            project.ExportFolder("Src", outside);
            Assert.True(File.Exists(Path.Combine(outside, "Src_1", "Sub", "S1.ecfg")));
            Assert.True(Directory.Exists(Path.Combine(outside, "Src_1", "Void")));
        }
    }
}
