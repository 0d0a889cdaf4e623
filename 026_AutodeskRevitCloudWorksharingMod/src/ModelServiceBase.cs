/*
 * Converts between the client/server data contracts and the ModelData data contracts, in both
 * directions for most types, through one AutoMapper instance. The instance is static, so every
 * derived service and instance shares it and it is configured once for the type. Derived services
 * also reuse the user and product info providers injected here. Enum values cross between the two
 * contract sets by their integer values, not by name.
 */
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.RS.Common.ClientServer.DataContract;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using DataContracts = Autodesk.Revit.CloudWorksharing.ModelData.DataContracts;

using AutoMapper;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.CloudWorksharing.ModelData;

public class ModelServiceBase
{
    protected readonly IUserInfoProvider _userInfoProvider;
    protected readonly IProductInfoProvider _productInfoProvider;

    public ModelServiceBase(IUserInfoProvider userInfoProvider, IProductInfoProvider productInfoProvider)
    {
        _userInfoProvider = userInfoProvider;
        _productInfoProvider = productInfoProvider;
    }

    /// <summary>
    /// Any type pair that has no map below cannot be converted by this mapper.
    /// </summary>
    protected static readonly IMapper _mapper = new Mapper(new MapperConfiguration(cfg =>
    {
        // Turning off method mapping means only properties and fields feed destination members,
        // and getter-like methods on source types are never read.
        cfg.ShouldMapMethod = m => false;

        // The constructor lambda builds the states object by casting each state enum.
        cfg.CreateMap<GetModelStatesResponse, DataContracts.ModelStates>()
            .ConstructUsing(src => new DataContracts.ModelStates
            {
                DataState = (DataContracts.ModelDataState)src.DataState,
                RuntimeState=(DataContracts.ModelRuntimeState)src.RuntimeState
            });

        cfg.CreateMap<ModelDataResourceType, DataContracts.ModelDataResourceType>();

        // Because the constructor lambda fully builds the id, ignoring all members stops
        // AutoMapper from overwriting it afterwards. The reverse map below works the same way. A
        // resource type with value 2 becomes the other enum's value 2.
        cfg.CreateMap<ModelDataResourceId, DataContracts.ModelDataResourceId>()
            .ConstructUsing(src => new DataContracts.ModelDataResourceId((DataContracts.ModelDataResourceType)(int)src.ResourceType, src.ResourceNumber))
            .ForAllMembers(opt => opt.Ignore());

        cfg.CreateMap<DataContracts.ModelDataResourceId, ModelDataResourceId>()
            .ConstructUsing(src => new ModelDataResourceId((ModelDataResourceType)(int)src.ResourceType, src.ResourceNumber))
            .ForAllMembers(opt => opt.Ignore());

        // VersionEpisodeGuid is ignored only in this direction, so it stays at its default after
        // mapping.
        cfg.CreateMap<ModelDataResourceInfo, DataContracts.ModelDataResourceInfo>()
            .ForMember(dest => dest.ResourceId, opt => opt.MapFrom(src => new DataContracts.ModelDataResourceId((DataContracts.ModelDataResourceType)(int)src.ResourceId.ResourceType, src.ResourceId.ResourceNumber)))
            .ForMember(dest => dest.VersionEpisodeGuid, opt => opt.Ignore());

        cfg.CreateMap<DataContracts.ModelDataResourceInfo, ModelDataResourceInfo>()
            .ForMember(dest => dest.ResourceId, opt => opt.MapFrom(src => new ModelDataResourceId((ModelDataResourceType)(int)src.ResourceId.ResourceType, src.ResourceId.ResourceNumber)));

        cfg.CreateMap<ModelDataResourceMetadata, DataContracts.ModelDataResourceMetadata>();
        cfg.CreateMap<DataContracts.ModelDataResourceMetadata, ModelDataResourceMetadata>();

        // The creation date is unwrapped from its episode GUID to a plain GUID.
        cfg.CreateMap<ModelDataAccessToken, DataContracts.ModelDataAccessToken>()
            .ConstructUsing(src => new DataContracts.ModelDataAccessToken
            {
                AccessGuid = src.AccessGuid.GUID,
                CreationDate = src.CreationDate.GUIDValue.GUID,
            })
            .ForAllMembers(opt => opt.Ignore());

        // The plain GUIDs are wrapped back into GUIDValue and EpisodeGuid.
        cfg.CreateMap<DataContracts.ModelDataAccessToken, ModelDataAccessToken>()
            .ConstructUsing(src => new ModelDataAccessToken(new GUIDValue(src.AccessGuid), new EpisodeGuid(new GUIDValue(src.CreationDate))))
            .ForAllMembers(opt => opt.Ignore());

        cfg.CreateMap<DataWritingCredentials, DataContracts.DataWritingCredentials>();

        // Credentials are built only through their constructor, taking the path, keys, session
        // token and expiration in that order.
        cfg.CreateMap<DataContracts.DataWritingCredentials, DataWritingCredentials>()
            .ConstructUsing(src => new DataWritingCredentials(src.Path, src.AccessKey, src.SecretAccessKey, src.SessionToken, src.Expiration))
            .ForAllMembers(opt => opt.Ignore());

        // Write actions and resources are mapped only toward the client/server contracts.
        cfg.CreateMap<DataContracts.ModelDataResourceWriteAction, ModelDataResourceWriteAction>();

        cfg.CreateMap<DataContracts.ModelDataResource, ModelDataResource>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => new ModelDataResourceId((ModelDataResourceType)(int)src.Id.ResourceType, src.Id.ResourceNumber)));
    }));
}
