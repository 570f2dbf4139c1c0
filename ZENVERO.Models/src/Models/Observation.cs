/*
 * Observation entity linked to a plan, a status, a priority, an assignee and a company, as well as
 * a common observation, a trade, a module and a phase.
 */
using System;
using System.Collections.Generic;

namespace ZENVERO.Models.Models
{
    /// <summary>
    /// Each link is stored twice, as a nullable ID and as an object, and the two are set
    /// independently, so code must not assume one implies the other.
    /// </summary>
    [Serializable]
    public class Observation
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Nullable, so an observation need not sit on a plan.
        /// </summary>
        public Guid? PlanId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string LegacyId { get; set; }

        public Guid? StatusId { get; set; }

        public Status Status { get; set; }

        public Guid? PriorityId { get; set; }

        public Priority Priority { get; set; }

        public double? PositionX { get; set; }

        public double? PositionY { get; set; }

        public double? Longitude { get; set; }

        public double? Latitude { get; set; }

        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Not initialized, so it is null until assigned or deserialized.
        /// </summary>
        public List<ObservationMediaResource> MediaResources { get; set; }

        public string CreatedById { get; set; }

        public User CreatedBy { get; set; }

        public DateTime? CreatedAt { get; set; }

        public string UpdatedById { get; set; }

        public User UpdatedBy { get; set; }

        /// <summary>
        /// Server update time; ClientUpdatedAt below holds the client-side time.
        /// </summary>
        public DateTime? UpdateAt { get; set; }

        public Boolean Enabled { get; set; }

        /// <summary>
        /// The assignee ID is a string, matching the string identifiers of User.
        /// </summary>
        public string AssignedToId { get; set; }

        public User AssignedTo { get; set; }

        public string AssignedToCompanyId { get; set; }

        public Company AssignedToCompany { get; set; }

        public DateTime? ClientCreatedAt { get; set; }

        public DateTime? ClientUpdatedAt { get; set; }

        public Guid? CommonObservationId { get; set; }

        public CommonObservation CommonObservation { get; set; }

        public Guid? TradeId { get; set; }

        public Trade Trade { get; set; }

        public Guid? ModuleId { get; set; }

        public Module Module { get; set; }

        public Guid? PhaseId { get; set; }

        public Phase Phase { get; set; }
    }
}
