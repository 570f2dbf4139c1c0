/*
 * Declares observation calls for a project: loading observations and priorities with a token,
 * completing a list of observations for a given user, and saving one modified observation.
 */
using ZENVERO.Models.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENVERO.BusinessLogic.Services.Interfaces
{
    public interface IObservationService
    {
        Task<List<Observation>> GetObservations(Project project, string token);
        Task<List<Priority>> GetPriorities(Project project, string token);
        Task<List<Observation>> CompleteObservations(Project project, List<Observation> observations, User currentUser);
        Task<Observation> ModifyObservationSave(Project project, Observation observation, string token);
    }
}
