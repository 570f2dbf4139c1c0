/*
 * Bundles a project and its lock request so that both deserialize from one JSON object.
 */
using BELNOVIK.Switch.Dto.Transmit;
using Newtonsoft.Json;

namespace BELNOVIK.Switch.Dto.Wellalia
{
    public class LockedProjectDto
    {
        [JsonProperty("Project")]
        public ProjectDto Project { get; set; }

        [JsonProperty("ProjectLockRequest")]
        public ProjectLockRequestDto ProjectLockRequest { get; set; }
    }

}
