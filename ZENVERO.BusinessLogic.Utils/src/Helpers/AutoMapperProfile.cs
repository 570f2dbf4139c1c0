/*
 * Registers the AutoMapper maps between transfer objects and the program's model types, which take
 * effect once this profile is added to a mapper configuration. Most maps run from transfer object
 * to model, and a few also run back. All but one keep object identity across a graph and let maps
 * for derived types inherit their setup. Two maps add custom logic: one formats and parses
 * software versions, and one rearranges a plan's media resources after mapping.
 */
using System;
using AutoMapper;
using ZENVERO.BusinessLogic.Utils.Models.Wellalia;
using ZENVERO.Models.Dtos;
using ZENVERO.Models.Models;
using BELNOVIK.Switch.Dto.Wellalia;

namespace ZENVERO.BusinessLogic.Utils.Helpers
{
	public class AutoMapperProfile : Profile
	{
		public AutoMapperProfile()
		{
			 CreateMap<SoftwareVersion, SoftwareVersioningDto>()
			   .ForMember(softwareVersioningDto => softwareVersioningDto.Version, expression => expression.MapFrom(softwareVersioning => softwareVersioning.Version.ToString(softwareVersioning.Version.Build < 0 ? 2 : 3)))
                           .PreserveReferences()
                           .IncludeAllDerived();

			 // Version.Parse throws on a null or malformed string, so a bad version from the
			 // service surfaces as an exception from Map.
			 CreateMap<SoftwareVersioningDto, SoftwareVersion>()
			  .ForMember(softwareVersioning => softwareVersioning.Version, expression => expression.MapFrom(versioningDto => Version.Parse(versioningDto.Version)))
                          .PreserveReferences()
                          .IncludeAllDerived();

			 // The same transfer type maps to two model types here and in the next map. The
			 // caller's Map target chooses which map is used.
			 CreateMap<UserBelnoVikDto, UserBelnovik>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 CreateMap<UserBelnoVikDto, User>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 // PreserveReferences makes an object that appears twice in a source graph map to a
			 // single destination instance. This also keeps cyclic links between organizations,
			 // members and roles from recursing without end.
			 CreateMap<OrganizationDto, Organization>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 CreateMap<SubscriptionDto, Subscription>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 CreateMap<OrganizationMemberDto, OrganizationMember>()
			 .PreserveReferences()
			 .IncludeAllDerived();

			 CreateMap<OrganizationRoleDto, OrganizationRole>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 CreateMap<OrganizationMembersDto, OrganizationMembers>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 // The type name is qualified so that the ZENVERO.Models.Dtos type is the one that
			 // gets mapped.
			 CreateMap<ZENVERO.Models.Dtos.ProjectDto, Project>()
			     .PreserveReferences()
			     .IncludeAllDerived();

			 CreateMap<MediaResourceDto, MediaResource>()
			     .PreserveReferences()
			     .IncludeAllDerived();

			 CreateMap<MediaResource, MediaResourceDto>()
			     .PreserveReferences()
			     .IncludeAllDerived();

			 CreateMap<MediaResource, ZENVERO.Models.Dtos.MediaResourceRequest>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 CreateMap<FolderDto, Folder>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 CreateMap<Folder, FolderDto>()
			  .PreserveReferences()
			  .IncludeAllDerived();

			 // When the transfer object carries a conversion resource, it becomes the plan's main
			 // resource, the original is kept as the converted resource, and the conversion slot
			 // is cleared.
			 CreateMap<PlanDto, Plan>()
			     .PreserveReferences()
			     .IncludeAllDerived()
			     .AfterMap((s, d) =>
			               {
				               // AfterMap runs after the members have been copied, so d already
				               // holds the mapped resources. For example, main A and conversion B
				               // end up as main B, converted A and no conversion.
				               if (d.ConversionMediaResource != null)
				               {
					               // The current main resource is saved before it is overwritten,
					               // or it would be lost.
					               d.ConvertedMediaResource = d.MediaResource;
					               d.MediaResource          = d.ConversionMediaResource;
					               d.ConversionMediaResource = null;
				               }
			               });

			 // The reverse map has no matching swap, so a plan mapped in and back out keeps the
			 // swapped resources.
			 CreateMap<Plan, PlanDto>()
				  .PreserveReferences()
				  .IncludeAllDerived();

			 // Observation and common observation map in both directions with no custom member
			 // rules.
			 CreateMap<ObservationDto, Observation>()
				  .PreserveReferences()
				  .IncludeAllDerived();
			 CreateMap<Observation, ObservationDto>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<FormInstanceDto, FormInstance>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<FormDto, Form>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<StatusDto, Status>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<PriorityDto, Priority>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<ObservationMediaResourceDto, ObservationMediaResource>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<CommonObservationDto, CommonObservation>()
				 .PreserveReferences()
				 .IncludeAllDerived();
			 CreateMap<CommonObservation, CommonObservationDto>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<CompanyDto, Company>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<TradeDto, Trade>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<FcDocumentDto, FcDocument>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 CreateMap<WorkspaceDto, Workspace>()
				 .PreserveReferences()
				 .IncludeAllDerived();

			 // Unlike the other maps, this one does not preserve references or include derived
			 // types.
			 CreateMap<ModuleSettingsDto,ModuleSettings>();
			 
			 // Modules and phases follow the same default pattern as the transfer maps above.
			 CreateMap<ModuleDto, Module>()
				 .PreserveReferences()
				 .IncludeAllDerived();
			 CreateMap<PhaseDto, Phase>()
				 .PreserveReferences()
				 .IncludeAllDerived();
		}
	}
}
