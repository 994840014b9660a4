/*
 * Builds a Swagger 2.0 JSON document from command types and writes it as Swagger.json beside the
 * entry assembly. GetSwaggerData runs once per instance: it picks a host, gets the root skeleton
 * from CreateMeta, then for each command type carrying HttpCommandAttribute records its route,
 * adds a schema via GetModel and adds a path entry for its HTTP method. GetModel turns each marked
 * property into a schema through PropertyInfoType. PropertyInfoType and ResponseGenerator push
 * referenced types onto the shared _additionalTypes queue. SprawdzAdditionalTypes drains that
 * queue into the definitions until nothing new is queued. Failures are logged, and whatever was
 * built so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Extensions;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.OpenApi;
using BELLAREN.Infrastructure.Swagger.Extensions;
using BELLAREN.Infrastructure.Swagger.Statics;

namespace BELLAREN.Infrastructure.Swagger
{
   
    internal class SwaggerInitializer : ISwaggerInitializer
    {
    
        /// <summary>
        /// Types that a "$ref" points at but that may not have a definition yet. PropertyInfoType
        /// and ResponseGenerator append to it, and GetSwaggerData repeatedly drains it through
        /// SprawdzAdditionalTypes.
        /// </summary>
        private List<Type> _additionalTypes = new List<Type>();
        /// <summary>
        /// Cache for OpenApiUrlEnviroment; it stays empty while neither environment variable yields
        /// a value, so the lookup repeats on each access until one does.
        /// </summary>
        private string _swaggerUrl = string.Empty;
        /// <summary>
        /// Route-to-command-type map, set only at the end of a successful GetSwaggerData; once
        /// non-null, later calls skip generation and return null.
        /// </summary>
        public Dictionary<string, Type> IndexSwagger;
        /// <summary>
        /// Directory of the entry assembly, where Swagger.json is written; Path.GetDirectoryName
        /// yields null when there is no entry assembly location.
        /// </summary>
        public string CurrentDirectory { get; } = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
        private readonly ICommandHandlerMap _commandHandlerMap;
        private readonly IServiceDiscovery _serviceDiscovery;

        public ILogger Log = LogManager.Get(nameof(SwaggerInitializer));
        private readonly IRuntimeVersion runtimeVersion;
        private bool debug;
        private readonly IJsonDataSerializer jsonDataSerializer;
        private readonly IRuntimeServicesApp runtimeServices;

        /// <summary>
        /// Only commandHandlerMap is null-checked; serviceDiscovery is used with "?." so it may be
        /// null, while the other dependencies are called directly later.
        /// </summary>
        public SwaggerInitializer(ICommandHandlerMap commandHandlerMap, IServiceDiscovery serviceDiscovery, IRuntimeVersion runtimeVersion, IJsonDataSerializer jsonDataSerializer, IRuntimeServicesApp runtimeServices)
        {
            this.runtimeServices = runtimeServices;
            this.jsonDataSerializer = jsonDataSerializer;
            this.runtimeVersion = runtimeVersion;
            _commandHandlerMap = commandHandlerMap ?? throw new ArgumentNullException(nameof(commandHandlerMap));
            _serviceDiscovery = serviceDiscovery;
        }

        /// <summary>
        /// Takes one round of the queue: for each queued type whose short name has no definition
        /// yet, builds its model with GetModel and adds it. The processed snapshot is returned so
        /// the caller can remove exactly those types with Except. Whatever GetModel queued during
        /// the round is left for the next round.
        /// </summary>
        private List<Type> SprawdzAdditionalTypes(IDictionary<string, object> definition)
        {
            var tempTypes = new List<Type>();
            // Iterating a copy is required because GetModel, via PropertyInfoType, can append to
            // _additionalTypes, and enumerating a list while it grows throws
            // InvalidOperationException.
            _additionalTypes.ForEach(x => tempTypes.Add(x));
            foreach (var type in tempTypes)
            {
                // Definitions are keyed by short type name, so two types named alike in different
                // namespaces share one entry and the first one added wins.
                if (definition.ContainsKey(type.Name ?? "")) continue;
                var x1 = GetModel(type);
                if (!definition.ContainsKey(x1.Item1))
                    definition.Add(x1.Item1, x1.Item2);
            }

            return tempTypes;
        }

        /// <summary>
        /// Adds one key to upobject and returns it, or to a fresh object when none is given; e.g.
        /// CreateExpando("$ref", "#/definitions/Foo") yields {"$ref": "#/definitions/Foo"}. Adding
        /// a key that already exists throws ArgumentException.
        /// </summary>
        public ExpandoObject CreateExpando(string key, object value, ExpandoObject upobject = null)
        {
            var expando = upobject == null ? new ExpandoObject() : upobject as IDictionary<string, object>;
            expando.Add(key, value);
            return expando as ExpandoObject;
        }

        /// <summary>
        /// Builds the root object. info.version comes from runtimeVersion.GetSystemVersion(), and
        /// basePath is fixed to "/swagger". Paths and definitions are empty ExpandoObjects so
        /// GetSwaggerData can cast them to dictionaries and fill them.
        /// </summary>
        public async Task<ExpandoObject> CreateMeta(string host = "localhost", string swaggerVersion = "2.0",
            string appiVersion = "1.0.0", string title = "Api", string changeLogPath = "/changelog",
            string description = "Wykaz zmian API", string[] tags = null, string[] schemes = null)
        {
            var meta = new ExpandoObject();
            CreateExpando("swagger", swaggerVersion, meta);
            CreateExpando("host", host, meta);
            CreateExpando("basePath", "/swagger", meta);
            // The tags key is present only when at least one tag is given.
            if (tags is {Length: > 0})
                CreateExpando("tags", tags, meta);
            var appVersion = await runtimeVersion.GetSystemVersion();
            var url = OpenApiUrlEnviroment + changeLogPath;

            CreateExpando("schemes",
                schemes ?? StaticProperties.Values.DefaultSchema, meta);
            CreateExpando("info", new {version = appVersion, title}, meta);
            CreateExpando("paths", new ExpandoObject(), meta);
            CreateExpando("definitions", new ExpandoObject(), meta);
            CreateExpando("externalDocs", new {url, description}, meta);
            CreateExpando("securityDefinitions", new ExpandoObject(), meta);
            return meta;
        }

        /// <summary>
        /// Produces a type's schema name (its short Name) and an object schema. Only properties for
        /// which PropertyInfoType returns a value are included, and their names are camel-cased.
        /// Properties matching one of ICommandDto's by both name and type are left out. The
        /// required list comes from OpenApiRequiredAttribute.
        /// </summary>
        public Tuple<string, ExpandoObject> GetModel(
            Type key)
        {
            // The name-and-type pairs of ICommandDto's properties; Tuple compares by value, so the
            // Contains below matches equal pairs.
            var baseModelProps = typeof(ICommandDto)?.GetProperties()?.Select(x =>
                new Tuple<string, Type>(x.Name, x.PropertyType));
            IDictionary<string, object> properties = new ExpandoObject();

            var required = new List<string>();

            foreach (var property in key.GetProperties())
            {
                // PropertyInfoType runs before the ICommandDto check, so a property skipped there
                // can still have queued its type into _additionalTypes.
                var expando = PropertyInfoType(property);
                if (expando != null)
                {
                    if (baseModelProps != null && baseModelProps.Any() && baseModelProps != null &&
                        baseModelProps.Contains(
                            new Tuple<string, Type>(property.Name, property.PropertyType))) continue;
                    var tab = property.GetAttributes<OpenApiRequiredAttribute>();
                    var isRequired = tab != null && tab.Length > 0;
                    // Lower-cases only the first character, e.g. "OrderId" becomes "orderId"; two
                    // properties that map to the same key make Add throw.
                    properties.Add(char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1), expando);
                    if (isRequired)
                        required.Add(char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1));
                }
            }


            dynamic definition1 = new ExpandoObject();
            var name = key.Name ?? "";
            definition1.type = "object";
            definition1.properties = properties;
            // The required key is written only when at least one included property is required.
            if (required?.Count > 0) definition1.required = required;
            definition1.xml = new {name = key.Name};

            return new Tuple<string, ExpandoObject>(name, definition1 as ExpandoObject);
        }
   


        /// <summary>
        /// Documents the commands of ixTypes, or of the handler map's Index when none is passed;
        /// only the dictionary keys are read. Returns the built document, or null when it was
        /// already built or when a failure came before CreateMeta.
        /// </summary>
        public async Task<object> GetSwaggerData(Dictionary<Type, Type> ixTypes = null)
        {        dynamic objectSwagger = null;
            try
            {


                Log.Info("Initializing swagger");
                if (IndexSwagger == null)
                {
                    var _index = new Dictionary<string, Type>();



   
          
                        var ix = ixTypes ?? _commandHandlerMap.Index;
                        var swaggerURL = string.Empty;
                         // OPENAPI_SERVICE is asked first, and SWAGGER_SERVICE only when that
                         // result is blank.
                         swaggerURL = _serviceDiscovery?.GetServiceDiscoveryUrl("OPENAPI_SERVICE") ?? string.Empty;
                        Log.Info("RETURN OPENAPI_SERVICE: "+ (swaggerURL ?? string.Empty));
                        if (string.IsNullOrWhiteSpace(swaggerURL))
                        {
                            swaggerURL = _serviceDiscovery?.GetServiceDiscoveryUrl("SWAGGER_SERVICE") ??  string.Empty;
                            Log.Info("RETURN SWAGGER_SERVICE: "+ (swaggerURL ?? string.Empty));
                        }

                        Log.Info("RETURN OPENAPI_URL: "+ (OpenApiUrlEnviroment ?? "NO EnvironmentVariable 'OPENAPI_URL'"));
                        // Host order: the environment URL (OPENAPI_URL, then SWAGGER_URL), then
                        // the discovery URL, else empty. For example, with no environment URL and
                        // discovery "svc:8080", the host is "svc:8080" and the log label is
                        // "DISCOVERY".
                        var host = !string.IsNullOrEmpty(OpenApiUrlEnviroment)
                            ? OpenApiUrlEnviroment
                            : swaggerURL ?? string.Empty;

                        // ctx is only a log label; in the "DEFAULT localhost:5001" case the host
                        // passed on is the empty string, not CreateMeta's "localhost" default.
                        var ctx = string.IsNullOrEmpty(OpenApiUrlEnviroment) ? string.IsNullOrEmpty(swaggerURL) ? "DEFAULT localhost:5001 NO EnvironmentVariable 'OPENAPI_URL' && NO ServiceDiscoveryUrl 'OPENAPI_SERVICE' " : "DISCOVERY" : "Enviroment";
                        Log.Info($"Using OpenApi URL\"{host} {ctx}\"");
                        objectSwagger = await CreateMeta(host, title: "Api", changeLogPath: "/changelog",description: "Wykaz zmian API");
                     
                        foreach (var cht in ix)
                        {
                            // The first OpenApiCommandAttribute supplies the summary (Name), the
                            // description (Description) and the tag override (Group).
                            var attribute1 =
                                cht.Key.GetCustomAttributes(typeof(OpenApiCommandAttribute), true) as
                                    OpenApiCommandAttribute[];
                            var x2 = attribute1 is {Length: > 0} ? attribute1[0] : null;

                            var summary = x2?.Name ?? string.Empty;

                            var response =
                                cht.Key.GetAttribute(new OpenApiResponseAttribute(null));

                            // When a response type is set, it becomes the 200 schema and is queued
                            // for a definition by ResponseGenerator.
                            var responseType = response?.ResponseType;
                            var description = x2?.Description ?? string.Empty;

                            // Its Method chooses the verb key under which the path is added below.
                            var method =
                                cht.Key.GetAttribute(new OpenApiHttpMethodAttribute(HttpMethod.POST));


                            var commandName = cht.Key.GetCustomAttributes(typeof(HttpCommandAttribute), true);

                            // Types without HttpCommandAttribute get neither a definition nor a
                            // path.
                            if (commandName.Length > 0)
                            {
                               
                                HttpCommandAttribute httpCommandAttribute = null;
                                // Each attribute with a route is recorded in _index, and a later
                                // type with the same route replaces the earlier one.
                                // httpCommandAttribute keeps the last attribute seen, and that one
                                // forms the path.
                                foreach (var commandAttribute in commandName)
                                {
                                    httpCommandAttribute = commandAttribute as HttpCommandAttribute;
                                    if (httpCommandAttribute != null && !string.IsNullOrEmpty(httpCommandAttribute.Route))
                                        _index[httpCommandAttribute.Route] = cht.Key;
                                }

                                // The short name is the definition key, the operationId and the
                                // body "$ref" target.
                                var name = cht.Key.Name ?? "";

                                IDictionary<string, dynamic> definitions = objectSwagger.definitions as IDictionary<string, dynamic>;
                                var objetTuple = GetModel(cht.Key);
                                // Adds the command's schema, then drains the queue in rounds until
                                // it is empty. For example, an Address property queues Address;
                                // defining Address may queue Street, which the next round defines.
                                // Self-references end because defined names are skipped and then
                                // removed by Except.
                                if (definitions != null && !definitions.ContainsKey(objetTuple.Item1))
                                {
                                    do
                                    {
                                        if (!definitions.ContainsKey(objetTuple.Item1))
                                            definitions.Add(objetTuple.Item1,
                                                objetTuple.Item2);
                                        var types = SprawdzAdditionalTypes(definitions);
                                        _additionalTypes = _additionalTypes.Except(types).ToList();
                                    } while (_additionalTypes.Any());
                                }


                                IDictionary<string, dynamic> pathsObject =
                                    objectSwagger.paths as IDictionary<string, dynamic>;

                                // Every operation, including GET, gets one required body parameter
                                // pointing at the command's definition.
                                var paramsDict = new Dictionary<string, object>
                                {
                                    {"in", "body"},
                                    {"name", "body"},
                                    {"description", summary},
                                    {"required", true},
                                    {"schema", CreateExpando("$ref", "#/definitions/" + name)}
                                };

                                // The path is the mapped route: the service's configured prefix, then the
                                // route (as HttpCommandRouteMap builds it). A missing route gives the prefix.
                                var lastRoute = runtimeServices.ResolveRoutePath(cht.Key.GetRoutePath()
                                        .EnsurePathStartsWithSlash().EnsurePathEndsWithSlash())
                                    + (httpCommandAttribute?.Route ?? string.Empty).TrimStart('/');
                                // A path already present is not replaced, so the first command
                                // mapped to a route keeps it.
                                if (pathsObject != null)
                                    if (!pathsObject.ContainsKey(lastRoute ?? string.Empty))
                                    {
                                        // Tags come from OpenApiTagsAttribute, and a non-blank
                                        // Group replaces them all; Tags {"A","B"} with Group
                                        // "Orders" gives ["Orders"].
                                        var nameTags = new List<string>();
                                        if (cht.Key?.GetCustomAttributes(typeof(OpenApiTagsAttribute), true)?.FirstOrDefault() is OpenApiTagsAttribute tags)
                                            if (tags.Tags?.Any() == true)
                                                nameTags = new List<string>(tags.Tags);
                                        
                                        if (!string.IsNullOrWhiteSpace(x2?.Group))
                                        {
                                            nameTags = new List<string>();
                                            nameTags.Add(x2.Group);
                                        }
                                         
                                           
                                        

                                        // A command with no tags gets no path entry, though its
                                        // definition has already been added.
                                        if (nameTags.Count != 0)
                                        {
                                            Log.Trace("ADD swagger route " + name);
                                            // Only GET, POST, PUT and DELETE add an entry; any
                                            // other value adds nothing for this route.
                                            switch (method.Method)
                                            {
                                                case HttpMethod.GET:
                                                    // The anonymous member's name (get, post, put,
                                                    // delete) is the verb key under the route when the
                                                    // object is serialized.
                                                    pathsObject.Add(lastRoute, new
                                                    {
                                                        get = getMethodObject(nameTags, description, summary, name,
                                                            paramsDict, responseType)
                                                    });
                                                    break;
                                                case HttpMethod.POST:
                                                    pathsObject.Add(lastRoute, new
                                                    {
                                                        post = getMethodObject(nameTags, description, summary, name,
                                                            paramsDict, responseType)
                                                    });
                                                    break;
                                                case HttpMethod.PUT:
                                                    pathsObject.Add(lastRoute, new
                                                    {
                                                        put = getMethodObject(nameTags, description, summary, name,
                                                            paramsDict, responseType)
                                                    });
                                                    break;
                                                case HttpMethod.DELETE:
                                                    pathsObject.Add(lastRoute, new
                                                    {
                                                        delete = getMethodObject(nameTags, description, summary, name,
                                                            paramsDict, responseType)
                                                    });
                                                    break;
                                            }

                                            // Adds definitions for types queued by this command's
                                            // response, repeating until nothing is left queued,
                                            // so nested response types reach the file too.
                                            while (_additionalTypes.Any())
                                            {
                                                var types = SprawdzAdditionalTypes(definitions);
                                                _additionalTypes = _additionalTypes.Except(types).ToList();
                                            }
                                        }
                                    }
                            }
                        }

                        
                        // The whole document is serialized with the injected serializer, and any
                        // existing Swagger.json is overwritten.
                        string st=jsonDataSerializer.Serialize(objectSwagger);
                       
                        
                        Log.Info("Swagger path "+CurrentDirectory);
                        var filename = Path.Combine(CurrentDirectory, "Swagger.json");

                        File.WriteAllText(filename, st, Encoding.UTF8);
                        // Set only after the file is written, so a failure above leaves
                        // IndexSwagger null and the next call tries again.
                        IndexSwagger = _index;
                    
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown; the return value may be null or only
                // partly built.
                Log.ErrorException("err initializing swagger", e);
            }


            return objectSwagger;
        }

        /// <summary>
        /// The caller passes the attribute Description as summary2 and the attribute Name as
        /// getDescriptionClass, so the operation's description and summary come out in that order.
        /// Responses use ResponseGenerator's default codes.
        /// </summary>
        public object getMethodObject(List<string> nameTags, string summary2, string getDescriptionClass, string name,
            Dictionary<string, object> paramsDict, Type responseType)
        {
            if (string.IsNullOrWhiteSpace(summary2)) summary2 = string.Empty;
            return new
            {
                tags = nameTags,
                description = summary2,
                summary = getDescriptionClass,
                operationId = name,
                consumes = new[] {"application/json"},
                produces = new[] {"application/json"},
                parameters = new object[]
                {
                    paramsDict
                },
                responses = ResponseGenerator(responseType)
            };
        }

        /// <summary>
        /// Returns null for a property without an OpenApiPropertyAttribute whose Name is non-blank,
        /// which keeps it out of the model. Collections other than string are described by their
        /// first generic argument: a known binding gives type and items, an enum gives an integer
        /// enum, and any other element gives an array of "$ref" and is queued. A collection with no
        /// generic argument, such as an array, gets neither type nor items. Other types use the
        /// scalar bindings, the enum form, or a "$ref" that is queued.
        /// </summary>
        public ExpandoObject PropertyInfoType(PropertyInfo property)
        {
            var overrideNameOptions = property.GetCustomAttributes(typeof(OpenApiPropertyAttribute), true) as
                OpenApiPropertyAttribute[];
            var overrideName = overrideNameOptions is {Length: > 0} ? overrideNameOptions[0] : null;
            var tName = overrideName?.Name ?? string.Empty;
            if (string.IsNullOrWhiteSpace(tName??string.Empty)) return null;
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            var type = property.PropertyType;

            var expando = new ExpandoObject();

            var typeAsString = string.Empty;
            string format = string.Empty;
            //klasa dziedziczy po interfejsie  IEnumerable lub typ jest Arraye
            if (type.GetInterfaces().Contains(typeof(System.Collections.IEnumerable)) &&
                type != typeof(string))
            {
                var args = type?.GetGenericArguments();
                // For Dictionary<string,int> this is the key type string, since only the first
                // generic argument is looked at.
                var argsType = args?.FirstOrDefault();
                if (argsType != null && TypesBindings.ArrrayBindingsDictionary.ContainsKey(argsType))
                    {
                        format = string.Empty;
                        var result = TypesBindings.ArrrayBindingsDictionary[argsType];
                        typeAsString = result.type;
                        CreateExpando("items", result.items, expando);
                    }
                else
                {
                    // An enum element type is written as integer int32 with the enum list, without
                    // an array wrapper.
                    if (argsType != null && argsType.IsEnum)
                    {
                        var enumValue = new List<int>();
                        foreach (var value in Enum.GetValues(argsType))
                            try
                            {
                                // Values outside the int range, such as 5000000000 in a long-based
                                // enum, throw on conversion and are left out after a trace
                                // message.
                                var valueInt = Convert.ToInt32(value);
                                enumValue.Add(valueInt);
                            }
                            catch (Exception t)
                            {
                                Log.Trace("converting enum to int " + value);
                            }

                        typeAsString = "integer";
                        format = "int32";

                        CreateExpando("enum", enumValue.ToArray(), expando);
                    }
                    else
                        if (argsType != null)
                        {
                            typeAsString = "array";
                            format = string.Empty;
                            CreateExpando("items", CreateExpando("$ref", "#/definitions/" + (argsType == null ? string.Empty :  argsType.Name)), expando);
                            if (!_additionalTypes.Contains(argsType))
                                _additionalTypes.Add(argsType);
                        }
                }
            }
            else
            {
                if (TypesBindings.BindingsDictionary.ContainsKey(type))
                {
                    var result = TypesBindings.BindingsDictionary[type];
                    typeAsString = result.type;
                    format = result.format;
                }
                else
                {
                    if (type.IsEnum)
                    {
                        var enumValue = new List<int>();
                        foreach (var value in Enum.GetValues(type))
                            try
                            {
                                var valueInt = Convert.ToInt32(value);
                                enumValue.Add(valueInt);
                            }
                            catch (Exception t)
                            {
                                Log.Trace("converting enum to int " + value);
                            }

                        typeAsString = "integer";
                        format = "int32";

                        CreateExpando("enum", enumValue.ToArray(), expando);
                    }
                    else
                    {
                        typeAsString = string.Empty;
                        format = string.Empty;
                        // An unknown type is written only as a "$ref" by short name and is queued
                        // so a definition is generated for it.
                        CreateExpando("$ref", "#/definitions/" + type.Name, expando);
                        if (!_additionalTypes.Contains(type))
                            _additionalTypes.Add(type);
                    }
                }
            }

            var defVal =
                property.GetAttribute(new OpenApiDefaultValue(null));

            // The default is written only when its ToString() is non-empty, so "" is dropped while
            // 0 is written.
            if (defVal != null && defVal != null && defVal.DefaultValue != null &&
                defVal.DefaultValue.ToString().Length > 0)
                CreateExpando("default", defVal?.DefaultValue?? string.Empty, expando);
            // An empty type or format is left out, as with "$ref" entries.
            if (!string.IsNullOrEmpty(typeAsString))
                CreateExpando("type", typeAsString, expando);
            if (!string.IsNullOrEmpty(format))
                CreateExpando("format", format, expando);
            var description = overrideName?.Description ?? string.Empty;
           

            // Name "Order id" with Description "Unique" gives "Order id<br /><p
            // class=\"prop_summary\">Unique</p>"; without a description the name alone is used.
            var desc = tName;
            if (!string.IsNullOrWhiteSpace(description)) desc = desc + "<br /><p class=\"prop_summary\">" + description + "</p>";
            CreateExpando("description", desc  , expando);

            return expando;
        }

        /// <summary>
        /// With no codes given, 200 and 500 are used. Only the 200 entry gets a schema, and only
        /// when responseType is set; that type is queued for a definition. Codes become string keys
        /// such as "200".
        /// </summary>
        public ExpandoObject ResponseGenerator(Type responseType,
            IDictionary<int, string> responsesDictionary = null)
        {
            if (responsesDictionary == null || !responsesDictionary.Any())
                responsesDictionary = new Dictionary<int, string>
                {
                    {200, "Operation completed successfully"},
                    {500, "Invalid input"}
                };
            dynamic responses = new ExpandoObject();
            foreach (var resp in responsesDictionary)
            {
                var row = new ExpandoObject();
                CreateExpando("description", resp.Value, row);
                if (resp.Key == 200 && responseType != null)
                {
                    if (!_additionalTypes.Contains(responseType))
                        _additionalTypes.Add(responseType);

                    var schemaItem = new ExpandoObject();
                    CreateExpando("$ref", "#/definitions/" + responseType.Name, schemaItem);
                    var schema = new ExpandoObject();
                    CreateExpando("schema", schemaItem, row);
                }
                
                CreateExpando (resp.Key.ToString(), row, responses);
              
            }

            return (ExpandoObject) responses;
        }

        /// <summary>
        /// Reads OPENAPI_URL, then SWAGGER_URL, through Helpers.Enviroment, and keeps the first
        /// non-empty value for later calls.
        /// </summary>
        public  string OpenApiUrlEnviroment
        {
            get
            {
                if (string.IsNullOrEmpty(_swaggerUrl))
                    _swaggerUrl = Helpers.Enviroment("OPENAPI_URL");
                if (string.IsNullOrEmpty(_swaggerUrl))
                    _swaggerUrl = Helpers.Enviroment("SWAGGER_URL");
                return _swaggerUrl;
            }
        }
    }




}
