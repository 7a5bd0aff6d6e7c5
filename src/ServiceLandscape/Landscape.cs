/*
 * Presents one merged view over the local and global landscapes. Services and workspaces are
 * rebuilt on every read from both landscapes, with local entries first. Saving, adding workspaces
 * and choosing the services to save touch only the local landscape, while service templates come
 * from the global one. The single instance is created on first use of the type, and a reset clears
 * the merged view before resetting the local landscape and then the global one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using com.sap.nw.nwbc.plugin_api;
using static com.sap.nw.nwbc.util.trace.ambit.Ambits;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class Landscape : LandscapeAccessor
    {
        private static Landscape _instance = new Landscape();
        
        /// <summary>
        /// Runs after the _instance field initializer, so the instance already exists before the
        /// two backing landscapes are touched.
        /// </summary>
        static Landscape()
        {
            Initialize();
        }

        public static Landscape Instance => _instance;

        /// <summary>
        /// The merged view's own caches are cleared first; the local landscape is reset before the
        /// global one, and the static references are taken
        /// again only after both resets have finished.
        /// </summary>
        public async Task ResetInstance()
        {
            await base.ResetInstance();
            await LandscapeLocal.Instance.ResetInstance(false);
            await LandscapeGlobal.Instance.ResetInstance();

            Initialize();
        }

        /// <summary>
        /// Reading each Instance property makes sure the local and global types have run their
        /// static initialization; the values read are not kept.
        /// </summary>
        private static void Initialize()
        {
            var ll = LandscapeLocal.Instance;
            var lg = LandscapeGlobal.Instance;
        }

        /// <summary>
        /// Shared buffer returned by Services. It is cleared and refilled under its own lock on
        /// every read, so a list a caller holds changes its contents on the next read.
        /// </summary>
        private List<LandscapeService> cumulatedServices = new List<LandscapeService>();

        internal override List<LandscapeService> Services
        {
            get
            {
                lock (cumulatedServices)
                {
                    cumulatedServices.Clear();
                    if (LandscapeLocal.Instance.Services != null) cumulatedServices.AddRange(LandscapeLocal.Instance.Services);
                    if (LandscapeGlobal.Instance.Services != null) cumulatedServices.AddRange(LandscapeGlobal.Instance.Services);
                    return cumulatedServices;
                }
            }
        }

        public override List<LandscapeService> ServiceTemplates => LandscapeGlobal.Instance.ServiceTemplates;

        private List<Workspace> _cumulatedWorkspaces = new List<Workspace>();
        internal override List<Workspace> Workspaces
        {
            get
            {
                lock (_cumulatedWorkspaces)
                {
                    _cumulatedWorkspaces.Clear();
                    if (LandscapeLocal.Instance.Workspaces != null) _cumulatedWorkspaces.AddRange(LandscapeLocal.Instance.Workspaces);
                    if (LandscapeGlobal.Instance.Workspaces != null) _cumulatedWorkspaces.AddRange(LandscapeGlobal.Instance.Workspaces);
                    return _cumulatedWorkspaces;
                }
            }
        }

        protected override IList<LandscapeService> GetAllServicesToBeSaved()
        {
            // Only local services are considered, and one is saved only when it is visible and
            // flagged ToBeSaved.
            return LandscapeLocal.Instance.Services.FindAll(service => !service.IsInvisible && service.ToBeSaved);
        }

        public bool HasToBeSaved { get; set; }

        public override void Save()
        {
            // reset HasToBeSaved here to track changes during save
            HasToBeSaved = false;
            // Only the local landscape is written.
            LandscapeLocal.Instance.Save();
        }

        public override Workspace AddWorkspace(string newName)
        {
            // New workspaces always go to the local landscape, so they appear ahead of global ones
            // in Workspaces.
            return LandscapeLocal.Instance.AddWorkspace(newName);
        }

        public void DeleteConnectionUsers()
        {
            if (Services == null) return;

            // Services covers both landscapes, so users are cleared in global entries too. A
            // LandscapeServiceShortcut also matches the SapGui check because it derives from that
            // class.
            foreach (var service in Services)
            {
                if (service is LandscapeServiceNwbc && ((LandscapeServiceNwbc)service).User.IsSet())
                {
                    ((LandscapeServiceNwbc)service).User = null;
                }

                if (service is LandscapeServiceSapGui && ((LandscapeServiceSapGui)service).User.IsSet())
                {
                    ((LandscapeServiceSapGui)service).User = null;
                }
            }
        }
    }
}
