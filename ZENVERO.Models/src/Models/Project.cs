/*
 * Project data model that also keeps one process-wide current project in a static field.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace ZENVERO.Models.Models
{
    public class Project
    {
        /// <summary>
        /// Every caller of Instance shares this project.
        /// </summary>
        private static Project _instance;

        public List<Priority> FormInstancePriorities { get; set; } = new List<Priority>();

        public string Id { get; set; }

        public string LegacyId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime CreateDate { get; set; }

        public string CreateById { get; set; }

        public User CreateBy { get; set; }

        public List<Status> ObservationStatus { get; set; } = new List<Status>();
        public List<Priority> ObservationPriorities { get; set; } = new List<Priority>();

        public string OrganizationId { get; set; }

        public Organization Organization { get; set; }

        public List<Company> Companies { get; set; } = new List<Company>();

        /// <summary>
        /// Every new project starts with an empty root Folder.
        /// </summary>
        public Folder Root { get; set; } = new Folder();

        public bool IsActive { get; set; }

        public bool IsDone { get; set; }

        public bool IsArchived { get; set; }

        public string Locale { get; set; }

        public MediaResource MediaResource { get; set; }

        public List<Module> Modules { get; set; } = new List<Module>();

        /// <summary>
        /// List of module Guids, kept apart from the Modules list.
        /// </summary>
        public List<Guid> ModulesActifs { get; set; } = new List<Guid>();

        public List<Phase> Phases { get; set; } = new List<Phase>();

        public List<User> Members { get; set; } = new List<User>();

        public List<Trade> Trades { get; set; } = new List<Trade>();

        public List<CommonObservation> CommonObs { get; set; } =  new List<CommonObservation>();

        public string ClientReference { get; set; }

        /// <summary>
        /// Reading Instance never returns null; assigning it can change the current project and
        /// notify listeners.
        /// </summary>
        public static Project Instance
        {
            get => GetInstance();
            set => SetInstance(value);
        }

        /// <summary>
        /// Creates the project on first read; without a lock, two threads reading at once could
        /// each create one.
        /// </summary>
        private static Project GetInstance()
        {
            if (_instance == null)
                _instance = new Project();
            return _instance;
        }

        /// <summary>
        /// A new value replaces the current one, and the event fires, when no project is set yet,
        /// when null is assigned, or when the Ids differ. If the Ids match, for example assigning a
        /// freshly loaded copy with Id "p1" over the current "p1", both the replacement and the
        /// event are skipped.
        /// </summary>
        private static void SetInstance(Project value)
        {
            if (_instance == null || value == null || _instance.Id != value.Id)
            {
                _instance = value;
                RaiseEvent();
            }
        }

        /// <summary>
        /// Static event raised with a null sender after the current project is replaced; listeners
        /// read the new value from Instance.
        /// </summary>
        public static event EventHandler InstanceChangedEvent;

        private static void RaiseEvent()
        {
            InstanceChangedEvent?.Invoke(null, EventArgs.Empty);
        }

        public Guid? WorkSpaceId { get; set; }
        public string WorkspaceName { get; set; }
        public bool IsOccupiedSiteRenovation { get; set; } = false;

        public string Status { get; set; }
    }
}
