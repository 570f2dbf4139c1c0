/*
 * Registers AutoMapper maps from each ZENVERO.Models.Models type to the DecodeZoning.Models type
 * of the same name, so a loaded object graph can be copied into this program's own model classes.
 * Every map calls PreserveReferences, so an object reached twice in the source graph maps to a
 * single destination instance. This keeps cycles such as a Folder listing a child in Locations
 * while the child points back through Parent from recursing without end.
 */
using AutoMapper;
using DecodeZoning.Models;

namespace DecodeZoning
{
    public class AutoMapperProfile : Profile
    {

        public AutoMapperProfile()
        {
            CreateMap<ZENVERO.Models.Models.Folder, DecodeZoning.Models.Folder>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.MediaResource, DecodeZoning.Models.MediaResource>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.FormInstance, DecodeZoning.Models.FormInstance>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.Observation, DecodeZoning.Models.Observation>().PreserveReferences().IncludeAllDerived();
            // On the destination side Folder and Zone derive from Localisation, and MasterLayer
            // and SecondaryLayer derive from Layer. IncludeAllDerived on the base maps lets a
            // member typed as the base use the more specific map registered here when the runtime
            // object is a subtype.
            CreateMap<ZENVERO.Models.Models.Localisation, DecodeZoning.Models.Localisation>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.Blueprint, DecodeZoning.Models.Blueprint>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.Zone, DecodeZoning.Models.Zone>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.Sector, DecodeZoning.Models.Sector>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.Layer, DecodeZoning.Models.Layer>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.SecondaryLayer, DecodeZoning.Models.SecondaryLayer>().PreserveReferences().IncludeAllDerived();
            CreateMap<ZENVERO.Models.Models.MasterLayer, DecodeZoning.Models.MasterLayer>().PreserveReferences().IncludeAllDerived();
           CreateMap<ZENVERO.Models.Models.Zoning, DecodeZoning.Models.Zoning>().PreserveReferences().IncludeAllDerived();
        }
    }
}
