/*
 * Builds and runs a tree of patches for an ensemble. `CreatePatch` has the compiler generate the
 * root patch, expects every patch to be in `_patches` through `RegisterPatch`, then builds a UI
 * control for the root and, recursively, for each nested patch panel. It then wires UI bindings
 * between markup extensions and backend members. `RunCreatedPatch` must follow `CreatePatch`; it
 * calls `Go` on every registered patch and then enables voice processing. `RestoreState` writes
 * persisted values back into matching patch members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Rendaro.Compilation;
using Rendaro.HostObjects;
using Rendaro.Logging;
using Rendaro.Persistence;
using Rendaro.PatchUiControls;
using Rendaro.UIRuntime;
using Fasterflect;
using Utils.Messaging;

namespace Rendaro
{
    #pragma warning disable 1591
    public sealed class PatchManager
    {
        #region Fields

        #pragma warning disable 0169, 0649, 1591, 0414

        private readonly IEnsembleQueryService _ensembleQueryService;
        private readonly UiManager _uiManager;
        private readonly Lazy<VoiceManager> _voiceManager;
        private readonly Lazy<IUserLogger> _logger;
        /// <summary>
        /// Patches in registration order; a parent must be added before its children, because
        /// `RegisterPatch` looks the parent up with `First`.
        /// </summary>
        private readonly List<MetaPatch> _patches = new List<MetaPatch>();
        private readonly PatchCompiler _currentPatchCompiler;

        #pragma warning restore 0169, 0649, 1591, 0414
        #endregion
        #region Constructor

        internal PatchManager()
        {
            // `Patch.Empty` acts as "nothing loaded"; `PersistenceManager` compares `RootPatch`
            // against it to decide whether to persist.
            RootPatch = Patch.Empty;
            RootPatchControl = new Control();
        }

        #endregion
        #region Events

        public event MessageEventHandler SendMessage;
        #endregion
        #region Properties

        public Patch RootPatch { get; private set; }
        public Ensemble RootEnsemble { get; private set; }
        public Control RootPatchControl { get; private set; }
        internal IEnumerable<MetaPatch> Patches { get { return _patches; } }

        #endregion
        #region Methods

        public void CreatePatch(Ensemble ensemble)
        {
            Patch rootPatch = _currentPatchCompiler.GeneratePatch(ensemble);
            // `First` throws `InvalidOperationException` when the generated patch was never
            // registered.
            MetaPatch metaPatch = _patches.First(it => it.Patch == rootPatch);
            Control rootPatchControl = CreatePatchControl(metaPatch);

            // Nesting depth starts at 0; `SetupPatchPanels` increments it before checking the
            // limit.
            SetupPatchPanels(metaPatch, 0);

            // The root properties change only after the controls and panels have been built, so an
            // exception above leaves the previous root in place.
            RootPatch = rootPatch;
            RootPatchControl = rootPatchControl;
            RootEnsemble = ensemble;
            // Bindings are set up last because they search the logical trees of the patch controls
            // created above.
            SetupBindings();
        }

        public void RunCreatedPatch()
        {
            ExecuteGoCode();
            _voiceManager.Value.EnableVoiceProcessing = true;
        }

        public void RegisterPatch(Patch patch, Patch parent, string memberName)
        {
            // A null parent marks a root patch; a non-null parent must already be registered, or
            // `First` throws.
            MetaPatch metaParent = parent != null ? _patches.First(it => it.Patch == parent) : null;

            var metaPatch = new MetaPatch(patch, memberName, metaParent);
            _patches.Add(metaPatch);
        }

        private void SetupPatchPanels(MetaPatch metaPatch, int i)
        {
            // Depth guard: the first call goes from 0 to 1, and the exception fires when a 101st
            // nested level is reached.
            i++;
            if (i > 100) throw new Exception("Maximum patch panel nesting reached (circular patch panels?).");

            // The list is snapshotted with `ToList` before the loop, and panels that already have
            // a control are skipped, so each panel is filled once.
            foreach (PatchPanel patchPanel in metaPatch.PatchControl.GetLogicalDescendants(false).OfType<PatchPanel>().Where(it => it.PatchControl == null).ToList())
            {
                // The panel's path is resolved relative to the patch that owns the panel.
                MetaPatch patchPanelPatch = metaPatch.FindDescendantByPath<MetaPatch>(patchPanel.Path);

                patchPanelPatch.PatchControl = CreatePatchControl(patchPanelPatch);
                patchPanel.PatchControl = patchPanelPatch.PatchControl;

                SetupPatchPanels(patchPanelPatch, i);
            }
        }

        private void ExecuteGoCode()
        {
            // The list is walked backwards, and parents are registered before children, so child
            // patches run `Go` before their parents.
            foreach (MetaPatch metaPatch in _patches.AsEnumerable().Reverse())
            {
                _logger.Value.Log("Init: " + metaPatch.Patch.GetType().Name, false);
                metaPatch.Patch.Go();
            }
        }

        private Control CreatePatchControl(MetaPatch metaPatch)
        {
            Ensemble ensemble = _ensembleQueryService.GetByFileName(metaPatch.EnsembleFileName);
            // Falls back to an empty `Control` when the ensemble's `UiCode` is null, empty or
            // whitespace.
            Control control = !string.IsNullOrWhiteSpace(ensemble.UiCode) ? _currentPatchCompiler.GenerateUi(ensemble.UiCode) : new Control();
            metaPatch.PatchControl = control;
            return control;
        }

        private void SetupBindings()
        {
            var descendantPatches = _patches.Select(it => new { Patch = it, Descendents = it.PatchControl.GetLogicalDescendants(true) }).ToList();

            // Each registered markup extension is paired with the first patch whose control tree
            // contains the extension's parent element; extensions with no such patch are dropped
            // here.
            var uiBindingDtos = UiBindingMarkupExtension.GetRegistrations()
                .Select(it =>
                    new
                    {
                        MarkupExtension = it,
                        Patch = descendantPatches.FirstOrDefault(it2 =>
                            it2.Descendents.Contains(it.Parent))
                    })
                .Where(it => it.Patch != null)
                .ToList();
            
            var backendTargets = new List<FieldAndPropWrapper>();
            foreach (var uiBindingDto in uiBindingDtos)
            {
                // Binding paths are resolved against the patch that owns the bound element.
                BackendBindingEndpoint backendBindingEndpoint = GetCodeBehindBindingTarget(uiBindingDto.MarkupExtension.BindingPath, uiBindingDto.Patch.Patch);
                FrontendBindingEndpoint frontendBindingEndpoint = new FrontendBindingEndpoint(uiBindingDto.MarkupExtension.Parent, uiBindingDto.MarkupExtension.Property);
                
                int? index;
                string cleanedPath;
                uiBindingDto.MarkupExtension.BindingPath.TryGetBindingIndex(out index, out cleanedPath);
                
                var binding = new UIRuntime.Binding(frontendBindingEndpoint, backendBindingEndpoint, index);
                _uiManager.RegisterBinding(binding);

                backendTargets.AddRange(backendBindingEndpoint.Targets);
            }

            // Every patch receives the full list of bound backend targets collected from all
            // bindings.
            foreach (MetaPatch root in _patches)
            {
                root.RegisterBoundProperties(backendTargets);
            }

            // Only matched registrations are removed; unmatched ones stay registered for later
            // calls.
            UiBindingMarkupExtension.RemoveRegistration(uiBindingDtos.Select(it => it.MarkupExtension).ToList());
        }

        private static BackendBindingEndpoint GetCodeBehindBindingTarget(string bindingPath, MetaPatch patch)
        {
            // The path is split on ";" with empty entries dropped, and unresolved paths are
            // skipped silently: "a;;b", where only "a" resolves, yields one target.
            var targets =
                from path in bindingPath.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries)
                select patch.FindDescendantByPath<FieldAndPropWrapper>(path) into metaProp
                select new { metaProp, couldCreateBinding = !(metaProp == null) } into it
                where it.couldCreateBinding
                select it.metaProp;

            return new BackendBindingEndpoint(targets.ToList());
        }
        
        public void RestoreState(IEnumerable<PatchDto> patchDtos)
        {
            // A persisted patch is matched to a live patch by `RootPath`, and each of its
            // persisted members is matched to a stored property by name; any side without a match
            // is ignored.
            var properties =
                from patchDto in patchDtos
                select new {dto = patchDto, metaPatch = _patches.FirstOrDefault(it => it.RootPath == patchDto.RootPath) } into patch
                where patch.metaPatch != null
                from metaProp in patch.metaPatch.PersistProperties
                select new {patch, metaProp} into member
                let dtoProp = member.patch.dto.Properties.FirstOrDefault(it => it.Name == member.metaProp.MemberName)
                where dtoProp != null
                select new { member.metaProp, dtoProp, member.patch.metaPatch };

            foreach(var property in properties.ToList())
            {
                // Each property is restored independently, so one failure is logged and the
                // remaining properties are still set.
                try
                {
                    // A null index sets the member as a whole rather than an indexed element.
                    property.metaProp.SetValueMethod(property.dtoProp.Value, null);
                }
                catch(Exception ex)
                {
                    _logger.Value.Log("ERROR: Could not restore property: " + property.dtoProp.Name + " / " + property.dtoProp.Value + ": " + ex.Message, false);
                }
            }
        }

        #pragma warning restore 1591
        #endregion
    }
}
