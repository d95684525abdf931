using System;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A project of the component's job as an object tree: its root object and the project-level
    /// collections. A project that this object creates or opens is closed on Dispose; a wrapper
    /// from <see cref="GetProjectFromJob"/> leaves the job's project open.
    /// </summary>
    public class ProjectBase : DomItem, IDisposable
    {
        private readonly LlProject projectType;
        private bool ownsProject;
        private CollectionObjects objects;
        private CollectionReportParameters reportParameters;
        private CollectionLayers layers;
        private CollectionRegions regions;
        private CollectionSumVariables sumVariables;
        private CollectionUserVariables userVariables;
        private CollectionProjectParameters projectParameters;
        private CollectionTemplates templates;
        private CollectionDrillDownLinks drillDownLinks;

        protected ProjectBase(ListLabel parent, LlProject projectType) : base(parent, IntPtr.Zero)
        {
            this.projectType = projectType;
        }

        private ProjectBase(ListLabel parent, IntPtr handle) : base(parent, handle)
        {
        }

        /// <summary>
        /// Wraps the project that is open in the job (e.g. the one the designer loaded) without
        /// opening or closing it.
        /// </summary>
        public static ProjectBase GetProjectFromJob(ListLabel parent)
        {
            LLException.CheckReturn(NativeMethods.LlDomGetProject(parent.Core.Handle, out IntPtr root));
            return new ProjectBase(parent, root);
        }

        /// <summary>
        /// Raised for each match while the engine replaces text in this project.
        /// </summary>
        public event EventHandler<ReplaceEventArgs> Replace;

        internal void OnReplace(ListLabel sender, ReplaceEventArgs e)
        {
            Replace?.Invoke(sender, e);
        }

        /// <summary>
        /// Starts a new, empty project that is saved to <paramref name="fileName"/>.
        /// </summary>
        public void Create(string fileName)
        {
            OpenProject(fileName, 1);
        }

        /// <summary>
        /// Opens an existing project file.
        /// </summary>
        public void Open(string fileName)
        {
            OpenProject(fileName, 0);
        }

        private void OpenProject(string fileName, int openMode)
        {
            if (ownsProject)
                Close();

            int job = internalParentComponent.Core.Handle;
            LLException.CheckReturn(NativeMethods.LlProjectOpen(job, (int)projectType, fileName, openMode));
            try
            {
                LLException.CheckReturn(NativeMethods.LlDomGetProject(job, out domHandle));
            }
            catch
            {
                NativeMethods.LlProjectClose(job);
                throw;
            }

            ownsProject = true;
            internalParentComponent.Core.DomActive = true;
            internalParentComponent.Core.CurrentlySearchedDomProject = this;
        }

        /// <summary>
        /// Saves the project, to its own file when <paramref name="fileName"/> is null or empty.
        /// </summary>
        public void Save(string fileName = null)
        {
            LLException.CheckReturn(NativeMethods.LlProjectSave(internalParentComponent.Core.Handle, fileName ?? string.Empty));
        }

        /// <summary>
        /// Closes the project that this object created or opened; the wrappers taken from it become
        /// invalid.
        /// </summary>
        public void Close()
        {
            if (!ownsProject)
                return;

            ownsProject = false;
            LlCore core = internalParentComponent.Core;
            if (core.CurrentlySearchedDomProject == this)
                core.CurrentlySearchedDomProject = null;
            core.DomActive = false;
            domHandle = IntPtr.Zero;
            objects = null;
            reportParameters = null;
            layers = null;
            regions = null;
            sumVariables = null;
            userVariables = null;
            projectParameters = null;
            templates = null;
            drillDownLinks = null;
            LLException.CheckReturn(NativeMethods.LlProjectClose(core.Handle));
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The objects on the project's pages (report containers, texts, ...).
        /// </summary>
        public CollectionObjects Objects => Load(ref objects, item => new CollectionObjects(item), "Objects");

        public CollectionReportParameters ReportParameters => Load(ref reportParameters, item => new CollectionReportParameters(item), "ReportParameters");

        public CollectionLayers Layers => Load(ref layers, item => new CollectionLayers(item), "Layers");

        public CollectionRegions Regions => Load(ref regions, item => new CollectionRegions(item), "Regions");

        public CollectionSumVariables SumVariables => Load(ref sumVariables, item => new CollectionSumVariables(item), "SumVariables");

        public CollectionUserVariables UserVariables => Load(ref userVariables, item => new CollectionUserVariables(item), "UserVariables");

        public CollectionProjectParameters ProjectParameters => Load(ref projectParameters, item => new CollectionProjectParameters(item), "ProjectParameters");

        public CollectionTemplates Templates => Load(ref templates, item => new CollectionTemplates(item), "Templates");

        public CollectionDrillDownLinks DrillDownLinks => Load(ref drillDownLinks, item => new CollectionDrillDownLinks(item), "DrillDownLinks");

        /// <summary>
        /// Wraps the named list object once and fills the wrapper from the engine.
        /// </summary>
        private T Load<T>(ref T collection, Func<DomItem, T> create, string objectName) where T : DomCollectionBase
        {
            if (collection == null)
            {
                collection = create(GetObject(objectName, true));
                collection.InitializeList();
            }

            return collection;
        }
    }
}
