using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Autodesk.Revit.Config.Client
{
    /// <summary>
    /// Endpoint
    /// </summary>
    public class Endpoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Endpoint" /> class.
        /// </summary>
        /// <param name="host">host (required).</param>
        /// <param name="path">path.</param>
        /// <param name="port">port.</param>
        /// <param name="query">query.</param>
        /// <param name="scheme">scheme (default to &quot;https&quot;).</param>
        [JsonConstructor]
        public Endpoint(string host, string path, int? port, string query, string scheme)
        {
            Scheme = scheme;
            Host = host;
            Port = port;
            Path = path;
            Query = query;
        }

        /// <summary>
        /// Gets or Sets Scheme
        /// </summary>
        [DefaultValue("https")]
        public string Scheme { get; }

        /// <summary>
        /// Gets or Sets Host
        /// </summary>
        [JsonRequired]
        public string Host { get; }

        /// <summary>
        /// Gets or Sets Port
        /// </summary>
        public int? Port { get; }

        /// <summary>
        /// Gets or Sets Path
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Gets or Sets Query
        /// </summary>
        public string Query { get; }
    }


    /// <summary>
    /// Endpoints
    /// </summary>
    public class Endpoints
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Endpoints" /> class.
        /// </summary>
        /// <param name="gateway">gateway (required).</param>
        /// <param name="mgmt">mgmt (required).</param>
        /// <param name="model">model (required).</param>
        /// <param name="versioning">versioning (required).</param>
        /// <param name="modelPermissions">modelPermissions (required).</param>
        [JsonConstructor]
        public Endpoints(Endpoint gateway, Endpoint mgmt, Endpoint model, Endpoint versioning, Endpoint modelPermissions)
        {
            Model = model;
            ModelPermissions = modelPermissions;
            Mgmt = mgmt;
            Gateway = gateway;
            Versioning = versioning;
        }

        /// <summary>
        /// Gets or Sets Model
        /// </summary>
        [JsonRequired]
        public Endpoint Model { get; }

        /// <summary>
        /// Gets or Sets ModelPermissions
        /// </summary>
        [JsonRequired]
        public Endpoint ModelPermissions { get; }

        /// <summary>
        /// Gets or Sets Mgmt
        /// </summary>
        [JsonRequired]
        public Endpoint Mgmt { get; }

        /// <summary>
        /// Gets or Sets Gateway
        /// </summary>
        [JsonRequired]
        public Endpoint Gateway { get; }

        /// <summary>
        /// Gets or Sets Versioning
        /// </summary>
        [JsonRequired]
        public Endpoint Versioning { get; }
    }

    /// <summary>
    /// Forge
    /// </summary>
    public class Forge
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Forge" /> class.
        /// </summary>
        /// <param name="origin">origin (required).</param>
        [JsonConstructor]
        public Forge(Origin origin)
        {
            Origin = origin;
        }

        /// <summary>
        /// Gets or Sets Origin
        /// </summary>
        [JsonRequired]
        public Origin Origin { get; }
    }

    /// <summary>
    /// Geomap
    /// </summary>
    public class Geomap
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Geomap" /> class.
        /// </summary>
        /// <param name="name">name (required).</param>
        /// <param name="region">region (required).</param>
        [JsonConstructor]
        public Geomap(string name, string region)
        {
            Name = name;
            Region = region;
        }

        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [JsonRequired]
        public string Name { get; }

        /// <summary>
        /// Gets or Sets Region
        /// </summary>
        [JsonRequired]
        public string Region { get; }
    }

    /// <summary>
    /// insight
    /// </summary>
    public class Insight
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Insight" /> class.
        /// </summary>
        /// <param name="enabled">enabled (required).</param>
        /// <param name="insightendpoints">insight endpoints (required).</param>
        /// <param name="supporturls">support urls.</param>
        [JsonConstructor]
        public Insight(bool enabled, InsightEndpoints insightendpoints, ICollection<Endpoint> supporturls)
        {
            Enabled = enabled;
            InsightEndpoints = insightendpoints;
            SupportUrls = supporturls;
        }

        /// <summary>
        /// Gets or Sets Enabled
        /// </summary>
        [JsonRequired]
        public bool Enabled { get; }

        /// <summary>
        /// Gets or Sets Insight endpoints
        /// </summary>
        [JsonRequired]
        public InsightEndpoints InsightEndpoints { get; }

        /// <summary>
        /// The addresses Insight loads content from; null when absent from the JSON.
        /// </summary>
        public ICollection<Endpoint> SupportUrls { get; }
    }

    /// <summary>
    /// Insight endpoints
    /// </summary>
    public class InsightEndpoints
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InsightEndpoints" /> class.
        /// </summary>
        /// <param name="server">server (required).</param>
        /// <param name="serverhealth">serverhealth (required).</param>
        [JsonConstructor]
        public InsightEndpoints(Endpoint server, Endpoint serverhealth)
        {
            Server = server;
            Serverhealth = serverhealth;
        }

        /// <summary>
        /// Gets or Sets Server
        /// </summary>
        [JsonRequired]
        public Endpoint Server { get; }

        /// <summary>
        /// Gets or Sets Server health
        /// </summary>
        [JsonRequired]
        public Endpoint Serverhealth { get; }
    }

    /// <summary>
    /// Laf
    /// </summary>
    public class Laf
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Laf" /> class.
        /// </summary>
        /// <param name="origin">origin (required).</param>
        [JsonConstructor]
        public Laf(Origin origin)
        {
            Origin = origin;
        }

        /// <summary>
        /// Gets or Sets Origin
        /// </summary>
        [JsonRequired]
        public Origin Origin { get; }
    }

    /// <summary>
    /// ModelHistory
    /// </summary>
    public class ModelHistory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelHistory" /> class.
        /// </summary>
        /// <param name="pagesize">page size (required).</param>
        [JsonConstructor]
        public ModelHistory(int pagesize)
        {
            PageSize = pagesize;
        }

        /// <summary>
        /// Gets or Sets page size
        /// </summary>
        [JsonRequired]
        public int PageSize { get; }
    }

    /// <summary>
    /// Origin
    /// </summary>
    public class Origin
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Origin" /> class.
        /// </summary>
        /// <param name="host">host (required).</param>
        /// <param name="scheme">scheme.</param>
        [JsonConstructor]
        public Origin(string host, string scheme)
        {
            Host = host;
            Scheme = scheme;
        }

        /// <summary>
        /// Gets or Sets Host
        /// </summary>
        [JsonRequired]
        public string Host { get; }

        /// <summary>
        /// Gets or Sets Scheme
        /// </summary>
        public string Scheme { get; }
    }

    /// <summary>
    /// PubNub
    /// </summary>
    public class PubNub
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PubNub" /> class.
        /// </summary>
        /// <param name="origin">origin (required).</param>
        [JsonConstructor]
        public PubNub(Origin origin)
        {
            Origin = origin;
        }


        /// <summary>
        /// Gets or Sets Origin
        /// </summary>
        [JsonRequired]
        public Origin Origin { get; }
    }

    /// <summary>
    /// Rcm
    /// </summary>
    public class Rcm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Rcm" /> class.
        /// </summary>
        /// <param name="geomap">geomap (required).</param>
        /// <param name="regions">regions (required).</param>
        [JsonConstructor]
        public Rcm(ICollection<Geomap> geomap, ICollection<Region> regions)
        {
            Geomap = geomap;
            Regions = regions;
        }

        /// <summary>
        /// Gets or Sets Geomap
        /// </summary>
        [JsonRequired]
        public ICollection<Geomap> Geomap { get; }

        /// <summary>
        /// Gets or Sets Regions
        /// </summary>
        [JsonRequired]
        public ICollection<Region> Regions { get; }
    }

    /// <summary>
    /// Region
    /// </summary>
    public class Region
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Region" /> class.
        /// </summary>
        /// <param name="name">name (required).</param>
        /// <param name="endpoints">endpoint (required).</param>
        /// <param name="s3">s3.</param>
        [JsonConstructor]
        public Region(string name, Endpoints endpoints, S3 s3)
        {
            Name = name;
            Endpoints = endpoints;
            S3 = s3;
        }

        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [JsonRequired]
        public string Name { get; }

        /// <summary>
        /// Gets or Sets Endpoints
        /// </summary>
        [JsonRequired]
        public Endpoints Endpoints { get; }

        /// <summary>
        /// Gets or Sets S3
        /// </summary>
        public S3 S3 { get; }
    }

    /// <summary>
    /// RevitAccelerator
    /// </summary>
    public class RevitAccelerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RevitAccelerator" /> class.
        /// </summary>
        /// <param name="settings">settings (required).</param>
        /// <param name="help">help (required).</param>
        [JsonConstructor]
        public RevitAccelerator(Dictionary<string, object> settings, Dictionary<string, object> help)
        {
            Settings = settings;
            Help = help;
        }

        /// <summary>
        /// Not JsonRequired; null when absent from the JSON.
        /// </summary>
        public Dictionary<string, object> Settings { get; }

        public Dictionary<string, object> Help { get; }
    }

    /// <summary>
    /// RevitConfiguration
    /// </summary>
    public class RevitConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RevitConfiguration" /> class.
        /// </summary>
        /// <param name="rcm">rcm (required).</param>
        /// <param name="pubnub">pubnub (required).</param>
        /// <param name="laf">laf (required).</param>
        /// <param name="revitHome">revitHome (required).</param>
        /// <param name="ups">ups (required).</param>
        /// <param name="forge">forge (required).</param>
        /// <param name="insight">insight (required).</param>
        /// <param name="twinmotionendpoints">twinmotion endpoints (Datasmith and products) (required).</param>
        /// <param name="revitaccelerator">revit accelerator.</param>
        [JsonConstructor]
        public RevitConfiguration(Rcm rcm, PubNub pubnub, Laf laf, RevitHome revitHome, Ups ups, Forge forge,
            Insight insight, TwinmotionEndpoints twinmotionendpoints, RevitAccelerator revitaccelerator)
        {
            Rcm = rcm;
            PubNub = pubnub;
            Laf = laf;
            RevitHome = revitHome;
            Ups = ups;
            Forge = forge;
            Insight = insight;
            TwinmotionEndpoints = twinmotionendpoints;
            RevitAccelerator = revitaccelerator;
        }

        /// <summary>
        /// Gets or Sets RCM url
        /// </summary>
        [JsonRequired]
        public Rcm Rcm { get; }

        /// <summary>
        /// Gets or Sets PubNub
        /// </summary>
        [JsonRequired]
        public PubNub PubNub { get; }

        /// <summary>
        /// Gets or Sets Laf
        /// </summary>
        [JsonRequired]
        public Laf Laf { get; }

        /// <summary>
        /// Gets or Sets RevitHome
        /// </summary>
        [JsonRequired]
        public RevitHome RevitHome { get; }

        /// <summary>
        /// Gets or Sets Ups
        /// </summary>
        [JsonRequired]
        public Ups Ups { get; }

        /// <summary>
        /// Gets or Sets Forge
        /// </summary>
        [JsonRequired]
        public Forge Forge { get; }

        /// <summary>
        /// Gets or Sets Insight
        /// </summary>
        [JsonRequired]
        public Insight Insight { get; }

        /// <summary>
        /// Gets or Sets twinmotion endpoints
        /// </summary>
        [JsonRequired]
        public TwinmotionEndpoints TwinmotionEndpoints { get; }

        /// <summary>
        /// Gets or Sets revit accelerator
        /// </summary>
        public RevitAccelerator RevitAccelerator { get; }
    }

    /// <summary>
    /// RevitHome
    /// </summary>
    public class RevitHome
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RevitHome" /> class.
        /// </summary>
        /// <param name="modelHistory">model history (required).</param>
        [JsonConstructor]
        public RevitHome(ModelHistory modelHistory)
        {
            ModelHistory = modelHistory;
        }

        /// <summary>
        /// Gets or Sets model history
        /// </summary>
        [JsonRequired]
        public ModelHistory ModelHistory { get; }
    }

    /// <summary>
    /// S3
    /// </summary>
    public class S3
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="S3" /> class.
        /// </summary>
        /// <param name="bucketName">bucketName (required).</param>
        /// <param name="region">region (required).</param>
        /// <param name="streamTemplate">streamTemplate (required).</param>
        [JsonConstructor]
        public S3(string bucketName, string region, string streamTemplate)
        {
            BucketName = bucketName;
            Region = region;
            StreamTemplate = streamTemplate;
        }

        /// <summary>
        /// Gets or Sets BucketName
        /// </summary>
        [JsonRequired]
        public string BucketName { get; }

        /// <summary>
        /// Gets or Sets Region
        /// </summary>
        [JsonRequired]
        public string Region { get; }

        /// <summary>
        /// Gets or Sets streamtemplate
        /// </summary>
        [JsonRequired]
        public string StreamTemplate { get; }

    }

    /// <summary>
    /// twinmotion endpoints
    /// </summary>
    public class TwinmotionEndpoints
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwinmotionEndpoints" /> class.
        /// </summary>
        /// <param name="datasmith">datasmith (required).</param>
        /// <param name="products">products (required).</param>
        [JsonConstructor]
        public TwinmotionEndpoints(Endpoint datasmith, Endpoint products)
        {
            Datasmith = datasmith;
            Products = products;
        }

        /// <summary>
        /// Gets or Sets datasmith
        /// </summary>
        [JsonRequired]
        public Endpoint Datasmith { get; }

        /// <summary>
        /// Gets or Sets products
        /// </summary>
        [JsonRequired]
        public Endpoint Products { get; }
    }

    /// <summary>
    /// Ups
    /// </summary>
    public class Ups
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ups" /> class.
        /// </summary>
        /// <param name="origin">origin (required).</param>
        [JsonConstructor]
        public Ups(Origin origin)
        {
            Origin = origin;
        }

        /// <summary>
        /// Gets or Sets Origin
        /// </summary>
        [JsonRequired]
        public Origin Origin { get; }
    }
}
