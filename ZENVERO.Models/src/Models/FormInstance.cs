/*
 * One filled-in form, pairing each reference with its ID: the Guid or string ID fields and the
 * matching object properties are set separately, so either side can be null.
 */
using System;

namespace ZENVERO.Models.Models
{
    [Serializable]
    public class FormInstance
    {
        public Guid Id { get; set; }

        public Guid FormId { get; set; }

        public Form Form { get; set; }

        public string Name { get; set; }

        public string LegacyId { get; set; }

        /// <summary>
        /// Nullable, so a form instance can exist without a status, priority, plan, module or
        /// phase.
        /// </summary>
        public Guid? StatusId { get; set; }

        public Status Status { get; set; }

        public string AssigneeId { get; set; }

        public User Assignee { get; set; }

        public string AssignedToCompanyId { get; set; }

        public Company AssignedToCompany { get; set; }

        public Guid? PriorityId { get; set; }

        public Priority Priority { get; set; }

        public DateTime? DueDate { get; set; }

        public Guid? PlanId { get; set; }

        /// <summary>
        /// Plan coordinates and geographic coordinates are both nullable and independent of each
        /// other.
        /// </summary>
        public double? PositionX { get; set; }

        public double? PositionY { get; set; }

        public double? Longitude { get; set; }

        public double? Latitude { get; set; }

        public int Num { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Client timestamps are required values, while server-side CreatedAt and UpdateAt are
        /// nullable.
        /// </summary>
        public DateTime ClientCreatedAt { get; set; }

        public DateTime ClientUpdatedAt { get; set; }

        public string CreatedById { get; set; }

        public User CreatedBy { get; set; }

        public DateTime? CreatedAt { get; set; }

        public string UpdatedById { get; set; }

        public User UpdatedBy { get; set; }

        public DateTime? UpdateAt { get; set; }

        public Guid? ModuleId { get; set; }

        public Module Module { get; set; }

        public Guid? PhaseId { get; set; }

        public Phase Phase { get; set; }
    }
}
