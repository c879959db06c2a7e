/*
 * Exercises the frontend parts that run without WPF: the document manager, the ensemble browser,
 * the library workflows, the log cache and the runner's exception unwrapping. Each test builds its
 * own container through Frontend(), writes patch files with SavePatch into a new folder from
 * TestFolders, and drives the view models and managers by direct calls. Dialogs are answered by
 * FakeDialogManager and messages are sent and watched through MessageProbe. Where saving matters,
 * the tests read files back through EnsembleSerializer to check what actually reached disk rather
 * than what is held in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Rendaro.EnsembleLibrary;
using Rendaro.Frontend;
using Rendaro.Frontend.EnsembleBrowserNew;
using Rendaro.Frontend.EnsembleBrowserNew.ViewModels;
using Rendaro.Frontend.Messages;
using Rendaro.Logging;
using Xunit;

namespace Rendaro.Tests
{
    public class FrontendTests
    {
        /// <summary>
        /// The registrations of FrontendBootstrapper that run without WPF.
        /// </summary>
        static TestBootstrapper Frontend()
        {
            // Passing typeof(FrontendBootstrapper) registers that program assembly's types first;
            // the explicit registrations below come later, so Autofac uses them, and marking them
            // SingleInstance makes the test and the view models share one instance of each.
            return new TestBootstrapper(b =>
            {
                b.RegisterType<EnsembleAdministrationWorkflows>().AsSelf().SingleInstance();
                b.RegisterType<LogMessageCache>().SingleInstance();
                b.RegisterType<BrowserViewModel>().AsSelf().SingleInstance();
                b.RegisterType<DocumentManager>().AsSelf().As<IDocumentManager>().SingleInstance();
                b.RegisterType<ItemSelectionArbiter>().AsSelf().SingleInstance();
            }, typeof(FrontendBootstrapper));
        }

        /// <summary>
        /// Saves an ensemble whose patch code is "// " plus the name and whose UI code is empty;
        /// "First" gives folder/First plus the patch extension, with patch code "// First".
        /// </summary>
        static string SavePatch(TestBootstrapper bootstrapper, string folder, string name)
        {
            var fileName = Path.Combine(folder, name + Library.PatchFileExtension);
            bootstrapper.Resolve<EnsembleSerializer>().Save(new Ensemble(fileName, "// " + name, ""));
            return fileName;
        }

        [Fact]
        public void Edited_documents_are_unsaved_until_saved_one_by_one_or_all()
        {
            var bootstrapper = Frontend();
            var folder = TestFolders.NewLibraryFolder(bootstrapper.Resolve<Env>());
            var documents = bootstrapper.Resolve<IDocumentManager>();
            var changes = 0;
            // Counts every raising of DirtyDocumentsChanged.
            documents.DirtyDocumentsChanged += () => changes++;
            var first = documents.TryGetDocumentFor(SavePatch(bootstrapper, folder, "First"));
            var second = documents.TryGetDocumentFor(SavePatch(bootstrapper, folder, "Second"));
            var third = documents.TryGetDocumentFor(SavePatch(bootstrapper, folder, "Third"));
            Assert.Empty(documents.DirtyDocuments);

            first.PatchCode = "// one";
            second.UiCode = "<HWrap />";
            third.PatchCode = "// three";
            // An edit to either PatchCode or UiCode is expected to make a document dirty, listed
            // in the order the documents were edited.
            Assert.Equal(new[] { first, second, third }, documents.DirtyDocuments);
            // A file that already has a model is expected to give back that same model, not a new
            // one.
            Assert.Same(first, documents.TryGetDocumentFor(first.FileName));

            documents.Save(first);
            Assert.Equal(new[] { second, third }, documents.DirtyDocuments);
            documents.SaveAll();

            Assert.Empty(documents.DirtyDocuments);
            // The count of 5 traces as three edits making a document dirty, plus one for
            // Save(first), plus one for SaveAll, so SaveAll is expected to raise the event once
            // for both documents it saves.
            Assert.Equal(5, changes);
            var serializer = bootstrapper.Resolve<EnsembleSerializer>();
            Assert.Equal("// one", serializer.GetByFileName(first.FileName).PatchCode);
            Assert.Equal("<HWrap />", serializer.GetByFileName(second.FileName).UiCode);
            Assert.Equal("// three", serializer.GetByFileName(third.FileName).PatchCode);
        }

        [Fact]
        public void A_discarded_document_keeps_its_file_and_a_second_model_of_a_file_is_refused()
        {
            var bootstrapper = Frontend();
            var fileName = SavePatch(bootstrapper, TestFolders.NewLibraryFolder(bootstrapper.Resolve<Env>()), "Song");
            var documents = bootstrapper.Resolve<IDocumentManager>();
            var discarded = new List<string>();
            documents.DocumentDiscarded += discarded.Add;
            var document = documents.TryGetDocumentFor(fileName);
            document.PatchCode = "// changed";

            // A second model for the same file, made through the factory and not the manager;
            // editing it is expected to throw because the manager already holds a model for that
            // file.
            var other = bootstrapper.Resolve<Func<DocumentModelParams, DocumentModel>>()(new DocumentModelParams(fileName, "", ""));
            Assert.Throws<Exception>(() => other.PatchCode = "// other");

            documents.Discard(document);
            Assert.Empty(documents.DirtyDocuments);
            Assert.Equal(new[] { fileName }, discarded);
            // After the discard, a fresh model is expected to read the file's own text "// Song",
            // written by SavePatch, not the discarded "// changed".
            Assert.Equal("// Song", documents.TryGetDocumentFor(fileName).PatchCode);
        }

        [Fact]
        public void The_browser_lists_folders_before_items_locates_a_patch_and_keeps_what_was_expanded()
        {
            var bootstrapper = Frontend();
            var probe = bootstrapper.Resolve<MessageProbe>();
            var folder = TestFolders.NewLibraryFolder(bootstrapper.Resolve<Env>());
            SavePatch(bootstrapper, folder, "Alpha");
            Directory.CreateDirectory(Path.Combine(folder, "Zeta"));
            SavePatch(bootstrapper, Path.Combine(folder, "Zeta"), "Deep");
            var browser = bootstrapper.Resolve<BrowserViewModel>();
            // Looked up again at each call, so the later assertions see the browser's current
            // nodes rather than ones taken before the request or CreateItem.
            Func<FolderViewModel> testFolder = () => browser.Root.Children.OfType<FolderViewModel>().Single(it => it.FolderName == Path.GetFileName(folder));

            // The folder holds the subfolder Zeta and the item Alpha; folders are expected before
            // items even though Zeta sorts after Alpha by name.
            Assert.Equal(new[] { typeof(FolderViewModel), typeof(ItemViewModel) }, testFolder().Children.Select(it => it.GetType()));
            var deep = testFolder().Children.OfType<FolderViewModel>().Single().Children.OfType<ItemViewModel>().Single();
            Assert.False(testFolder().IsExpanded);

            // Locating is expected to expand every folder on the path to the patch, select it, and
            // announce the selection with a BrowserSelectionChangedMessage.
            probe.Send(new LocateEnsembleRequest(deep.FileName));
            Assert.True(testFolder().IsExpanded);
            Assert.True(testFolder().Children.OfType<FolderViewModel>().Single().IsExpanded);
            Assert.True(deep.IsSelected);
            Assert.Equal(deep.FileName, probe.Received.OfType<BrowserSelectionChangedMessage>().Last().PatchFileName);

            bootstrapper.Resolve<Library>().CreateItem(folder, "Beta");
            // Folders first, then items by name: Zeta, then Alpha and the newly created Beta, with
            // the expansion from the locate request kept.
            Assert.Equal(new[] { "Zeta", "Alpha", "Beta" }, testFolder().Children.Select(it => it is FolderViewModel ? ((FolderViewModel)it).FolderName : ((ItemViewModel)it).Name));
            Assert.True(testFolder().IsExpanded);
            Assert.True(testFolder().Children.OfType<FolderViewModel>().Single().IsExpanded);
        }

        [Fact]
        public void New_patches_and_folders_take_their_name_from_the_dialog_and_a_delete_is_confirmed()
        {
            var bootstrapper = Frontend();
            var dialogs = bootstrapper.Resolve<FakeDialogManager>();
            var folder = TestFolders.NewLibraryFolder(bootstrapper.Resolve<Env>());
            var browser = bootstrapper.Resolve<BrowserViewModel>();
            var folderViewModel = browser.Root.Children.OfType<FolderViewModel>().Single(it => it.FolderName == Path.GetFileName(folder));

            // NewItem takes its name from Input and "Ok" confirms the input dialog; the blank name
            // " " is then expected to be refused with a message and no folder made.
            dialogs.Input = "Bass";
            dialogs.Answer = "Ok";
            folderViewModel.NewItem();
            dialogs.Input = " ";
            folderViewModel.NewFolder();
            Assert.Equal("Folder name is not valid.", dialogs.Messages.Last());
            Assert.Empty(Directory.GetDirectories(folder));

            var fileName = Path.Combine(folder, "Bass" + Library.PatchFileExtension);
            Assert.True(File.Exists(fileName));
            // Delete asks for confirmation first: "No" must keep the file, and "Yes" must remove
            // it.
            dialogs.Answer = "No";
            bootstrapper.Resolve<EnsembleAdministrationWorkflows>().Delete(fileName);
            Assert.True(File.Exists(fileName));
            dialogs.Answer = "Yes";
            bootstrapper.Resolve<EnsembleAdministrationWorkflows>().Delete(fileName);
            Assert.False(File.Exists(fileName));
        }

        [Fact]
        public void The_log_cache_holds_the_newest_500_messages_newest_first()
        {
            var bootstrapper = Frontend();
            var cache = bootstrapper.Resolve<LogMessageCache>();
            var logger = bootstrapper.Resolve<IUserLogger>();

            // 501 messages against a limit of 500: "message 1", the oldest, is expected to drop,
            // so newest first gives "message 501" first and "message 2" last.
            for (var i = 1; i <= 501; i++)
                logger.Log("message " + i);
            // The test waits, for about two seconds at most, because the cache is not assumed to
            // hold every message by the time Log returns.
            TestFolders.WaitFor(() => cache.GetMessages().First() == "message 501");

            var messages = cache.GetMessages().ToList();
            Assert.Equal(500, messages.Count);
            Assert.Equal("message 501", messages.First());
            Assert.Equal("message 2", messages.Last());
        }

        [Fact]
        public void A_failed_run_reports_the_innermost_exception_that_has_no_inner_one()
        {
            // UnwrapException is private and static, so it is reached by reflection; the exception
            // inside the TargetInvocationException has no inner one of its own, so that exact
            // instance is expected back.
            var unwrap = typeof(EnsembleRunnerWorkflow).GetMethod("UnwrapException", BindingFlags.Static | BindingFlags.NonPublic);
            var innermost = new DependencyResolutionException("No constructor fits.");

            Assert.Same(innermost, unwrap.Invoke(null, new object[] { new TargetInvocationException(innermost) }));
        }
    }
}
