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
        private readonly System.Collections.Generic.List<MetaPatch> _patches = new System.Collections.Generic.List<MetaPatch>();
        private readonly PatchCompiler _currentPatchCompiler;

        #pragma warning restore 0169, 0649, 1591, 0414
        #endregion
        #region Constructor

        internal PatchManager()
        {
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
            MetaPatch metaPatch = _patches.First(it => it.Patch == rootPatch);
            Control rootPatchControl = CreatePatchControl(metaPatch);

            int i = 0;
            SetupPatchPanels(metaPatch, i);

            RootPatch = rootPatch;
            RootPatchControl = rootPatchControl;
            RootEnsemble = ensemble;
            SetupBindings();
        }

        public void RunCreatedPatch()
        {
            ExecuteGoCode();
            _voiceManager.Value.EnableVoiceProcessing = true;
        }

        public void RegisterPatch(Patch patch, Patch parent, string memberName)
        {
            MetaPatch metaParent = parent != null ? _patches.First(it => it.Patch == parent) : null;

            var metaPatch = new MetaPatch(patch, memberName, metaParent);
            _patches.Add(metaPatch);
        }

        private void SetupPatchPanels(MetaPatch metaPatch, int i)
        {
            i++;
            if (i > 100) throw new Exception("Maximum patch panel nesting reached (circular patch panels?).");

            foreach (PatchPanel patchPanel in metaPatch.PatchControl.GetLogicalDescendants(false).OfType<PatchPanel>().Where(it => it.PatchControl == null).ToList())
            {
                MetaPatch patchPanelPatch = metaPatch.FindDescendantByPath<MetaPatch>(patchPanel.Path);

                patchPanelPatch.PatchControl = CreatePatchControl(patchPanelPatch);
                patchPanel.PatchControl = patchPanelPatch.PatchControl;

                SetupPatchPanels(patchPanelPatch, i);
            }
        }

        private void ExecuteGoCode()
        {
            foreach (MetaPatch metaPatch in _patches.AsEnumerable().Reverse())
            {
                _logger.Value.Log("Init: " + metaPatch.Patch.GetType().Name, false);
                metaPatch.Patch.Go();
            }
        }

        private Control CreatePatchControl(MetaPatch metaPatch)
        {
            Ensemble ensemble = _ensembleQueryService.GetByFileName(metaPatch.EnsembleFileName);
            Control control = !string.IsNullOrWhiteSpace(ensemble.UiCode) ? _currentPatchCompiler.GenerateUi(ensemble.UiCode) : new Control();
            metaPatch.PatchControl = control;
            return control;
        }

        private void SetupBindings()
        {
            var descendantPatches = _patches.Select(it => new { Patch = it, Descendents = it.PatchControl.GetLogicalDescendants(true) }).ToList();

            var uiBindingDtos = UiBindingMarkupExtension.GetRegistrations()
                .Select(it =>
                    new
                    {
                        MarkupExtension = it,
                        Patch = descendantPatches.FirstOrDefault(it2 =>
                            it2.Descendents.Contains((DependencyObject)(object)it.Parent))
                    })
                .Where(it => it.Patch != null)
                .ToList();
            
            var backendTargets = new List<FieldAndPropWrapper>();
            foreach (var uiBindingDto in uiBindingDtos)
            {
                BackendBindingEndpoint backendBindingEndpoint = GetCodeBehindBindingTarget(uiBindingDto.MarkupExtension.BindingPath, uiBindingDto.Patch.Patch);
                FrontendBindingEndpoint frontendBindingEndpoint = new FrontendBindingEndpoint(uiBindingDto.MarkupExtension.Parent, uiBindingDto.MarkupExtension.Property);
                
                int? index;
                string cleanedPath;
                uiBindingDto.MarkupExtension.BindingPath.TryGetBindingIndex(out index, out cleanedPath);
                
                var binding = new UIRuntime.Binding(frontendBindingEndpoint, backendBindingEndpoint, index);
                _uiManager.RegisterBinding(binding);

                backendTargets.AddRange(backendBindingEndpoint.Targets);
            }

            foreach (MetaPatch root in _patches)
            {
                root.RegisterBoundProperties(backendTargets);
            }

            UiBindingMarkupExtension.RemoveRegistration(uiBindingDtos.Select(it => it.MarkupExtension).ToList());
        }

        private static BackendBindingEndpoint GetCodeBehindBindingTarget(string bindingPath, MetaPatch patch)
        {
            var foo =
                from bindingPath2 in bindingPath.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries)
                select patch.FindDescendantByPath<FieldAndPropWrapper>(bindingPath2) into metaProp
                select new { metaProp, couldCreateBinding = !(metaProp == null) } into it
                where it.couldCreateBinding
                select it.metaProp;

            return new BackendBindingEndpoint(foo.ToList());
        }
        
        public void RestoreState(IEnumerable<PatchDto> patchDtos)
        {
            var foo =
                from patchDto in patchDtos
                select new {@dto = patchDto, metaPatch = _patches.FirstOrDefault(it => it.RootPath == patchDto.RootPath) } into a
                where a.metaPatch != null
                from metaProp in a.metaPatch.PersistProperties
                select new {@dto = a, metaProp} into a2
                let dtoProp = a2.dto.dto.Properties.FirstOrDefault(it => it.Name == a2.metaProp.MemberName)
                where dtoProp != null
                select new { a2.metaProp, dtoProp, metaPatch = a2.dto.metaPatch };
            
            var foo2 = foo.ToList();

            foreach(var dynom in foo2)
            {
                try
                {
                    dynom.metaProp.SetValueMethod(dynom.dtoProp.Value, null);
                }
                catch(Exception ex)
                {
                    _logger.Value.Log("ERROR: Could not restore property: " + dynom.dtoProp.Name + " / " + dynom.dtoProp.Value + ": " + ex.Message, false);
                }
            }
        }

        #pragma warning restore 1591
        #endregion
    }
}
