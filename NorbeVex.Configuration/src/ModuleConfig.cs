/*
 * Holds modules, each with its features, usages and an optional service, built either by chained
 * calls or from XML, and writes them back out as XML. Add registers a module under its code in
 * Modules, Features and Usages and makes it the current module. WithName, WithDescription,
 * WithService, WithFeatures and WithUsages then act on that current module, so each must follow
 * the Add of the module it targets. ReadFromXml replays this sequence for every Module element,
 * and GenerateConfigXml walks Features by module code to emit the layout ReadFromXml reads.
 */
using NorbeVex.Configuration.Helper;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.LicenseManagement;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace NorbeVex.Configuration
{
    public class ModuleConfig
    {
        /// <summary>
        /// Add fills this together with Usages and Modules under the same module code, and
        /// GenerateConfigXml relies on that to look up the other two for each key found here.
        /// </summary>
        internal Dictionary<string, FeatureConfig> Features = new Dictionary<string, FeatureConfig>();
        internal Dictionary<string, UsageConfig> Usages = new Dictionary<string, UsageConfig>();
        /// <summary>
        /// Module records keyed by code; a key present here is what makes Add reject a duplicate.
        /// </summary>
        internal Dictionary<string, Module> Modules = new Dictionary<string, Module>();

        /// <summary>
        /// Code of the module last passed to Add; the With methods index the dictionaries with it,
        /// so calling them before any Add throws ArgumentNullException for the null key.
        /// </summary>
        private string CurrentModuleId { get; set; }

        /// <summary>
        /// One service per module code; a later WithService for the same module replaces the
        /// earlier one.
        /// </summary>
        internal Dictionary<string, Service> ModuleService = new Dictionary<string, Service>();


        /// <summary>
        /// moduleName falls back to the code only when null, so an empty name stays empty. A
        /// repeated code throws ArgumentException and leaves the current module unchanged.
        /// </summary>
        public ModuleConfig Add(string moduleCode, string moduleName = null)
        {
            if (!this.Modules.ContainsKey(moduleCode))
            {
                this.CurrentModuleId = moduleCode;
                this.Features.Add(moduleCode, new FeatureConfig(moduleCode));
                this.Usages.Add(moduleCode, new UsageConfig(moduleCode));
                this.Modules.Add(moduleCode, new Module
                {
                    ModuleCode = moduleCode,
                    ModuleName = moduleName ?? moduleCode,
                    Description = string.Empty,
                    CreatedBy = "Admin",
                    CreatedOn = DateTime.Now,
                    Status = true
                });
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Module [{0}] already added to the system!", moduleName));
            }
            return this;
        }

        public ModuleConfig WithName(string moduleName)
        {
            this.Modules[this.CurrentModuleId].ModuleName = moduleName;
            return this;
        }

        public ModuleConfig WithDescription(string description)
        {
            this.Modules[this.CurrentModuleId].Description = description;
            return this;
        }

        public ModuleConfig WithService(Action<Service> funService)
        {
            // The service starts with creation metadata and an active status, and the callback
            // fills in code, name and description.
            Service selectedService = new Service { CreatedBy = "Admin", CreatedOn = DateTime.Now, Status = true };
            funService(selectedService);
            // ServiceCode is passed to Guard.NullOrEmpty only after the callback has had the
            // chance to set it.
            Guard.NullOrEmpty("service", selectedService.ServiceCode, true);

            if (!this.ModuleService.ContainsKey(this.CurrentModuleId))
            {
                this.ModuleService.Add(this.CurrentModuleId, selectedService);
            }
            else
            {
                this.ModuleService[this.CurrentModuleId] = selectedService;
            }


            return this;
        }

        public ModuleConfig WithFeatures(Action<FeatureConfig> featureFunction)
        {
            // Hands the callback the FeatureConfig that Add created for the current module.
            featureFunction(this.Features[this.CurrentModuleId]);
            return this;
        }

        public ModuleConfig WithUsages(Action<UsageConfig> usageFunction)
        {
            usageFunction(this.Usages[this.CurrentModuleId]);
            return this;
        }

        /// <summary>
        /// Adds the modules in xmlContent to this instance rather than replacing its contents, so a
        /// module code already present from an earlier call or a chained Add throws
        /// ArgumentException.
        /// </summary>
        public ModuleConfig ReadFromXml(string xmlContent)
        {
            try
            {
                XmlDocument modulesDoc = CelloConfigurationHelper.LoadXml(xmlContent);
                // Expected layout is ModuleConfiguration/Modules/Module, each with Code, Name and
                // optional Description attributes and optional Service, Features and Usages
                // children; when nothing matches, this instance is left unchanged.
                var moduleNodes = modulesDoc.SelectNodes("ModuleConfiguration/Modules/Module");
                if (moduleNodes != null && moduleNodes.Count > 0)
                {
                    foreach (XmlElement moduleNode in moduleNodes)
                    {
                        string moduleId = moduleNode.GetAttribute("Code");
                        // GetAttribute returns an empty string for a missing attribute, so a
                        // module without Name gets "" instead of falling back to its code in Add.
                        string moduleName = moduleNode.GetAttribute("Name");
                        // A missing Description passes null, which GenerateConfigXml later writes
                        // as an empty attribute.
                        string moduleDescription = moduleNode.HasAttribute("Description") ? moduleNode.GetAttribute("Description") : null;
                        this.Add(moduleId, moduleName);
                        this.WithDescription(moduleDescription);

                        System.Xml.XmlElement serviceElement = moduleNode.SelectSingleNode("Service") as XmlElement;
                        // Any Service element leads to WithService, even one with no attributes;
                        // each attribute is copied only if present.
                        if (serviceElement != null)
                        {
                            this.WithService(service =>
                            {
                                if (serviceElement.HasAttribute("ServiceCode"))
                                {
                                    service.ServiceCode = serviceElement.GetAttribute("ServiceCode");
                                }
                                if (serviceElement.HasAttribute("ServiceName"))
                                {
                                    service.ServiceName = serviceElement.GetAttribute("ServiceName");
                                }
                                if (serviceElement.HasAttribute("ServiceDescription"))
                                {
                                    service.ServiceDescription = serviceElement.GetAttribute("ServiceDescription");
                                }
                            });
                        }

                        var featureNodes = moduleNode.SelectNodes("Features/Feature");
                        // Absent Features, Privileges, Entities or DataViews elements give empty
                        // node lists, so a feature may have none of them.
                        foreach (XmlElement featureNode in featureNodes)
                        {
                            string featureName = featureNode.GetAttribute("Name");
                            string featureCode = featureNode.GetAttribute("Code");
                            var privilegeNodes = featureNode.SelectNodes("Privileges/Privilege");
                            // Privileges are gathered first and replayed through the builder
                            // below, keyed by the element's inner text as id; two Privilege
                            // elements with the same text throw ArgumentException from
                            // Dictionary.Add.
                            Dictionary<string, Privilege> featurePrivileges = new Dictionary<string, Privilege>();
                            foreach (XmlElement privilegeNode in privilegeNodes)
                            {
                                string privilegeName = privilegeNode.GetAttribute("Name");
                                string privilegeDescription = privilegeNode.GetAttribute("Description");
                                featurePrivileges.Add(privilegeNode.InnerText,
                                    new Privilege
                                    {
                                        Id = privilegeNode.InnerText,
                                        Name = privilegeName,
                                        Description = privilegeDescription
                                    });
                            }

                            var entityNodes = featureNode.SelectNodes("Entities/Entity");
                            List<string> featureEntities = new List<string>();
                            foreach (XmlElement entityNode in entityNodes)
                            {
                                featureEntities.Add(entityNode.InnerText);
                            }

                            var dataViewNodes = featureNode.SelectNodes("DataViews/DataView");
                            List<string> featureDataViews = new List<string>();
                            foreach (XmlElement dataView in dataViewNodes)
                            {
                                featureDataViews.Add(dataView.InnerText);
                            }

                            this.WithFeatures(f =>
                             {
                                 f.Add(featureCode).WithName(featureName)
                                 .WithEntities(fe =>
                                 {
                                     featureEntities.ForEach(e =>
                                     {
                                         fe.Add(e);
                                     });
                                 }).WithPrivileges(fp =>
                                 {
                                     featurePrivileges.Values.ToList().ForEach(p =>
                                     {
                                         // The builder's Add sets name and description to the id,
                                         // and its WithName and WithDescription ignore empty
                                         // values, so <Privilege>View</Privilege> with no Name
                                         // attribute ends up named "View".
                                         fp.Add(p.Id).WithName(p.Name).WithDescription(p.Description);
                                     });
                                 }).WithDataViews(fd =>
                                 {
                                     featureDataViews.ForEach(d =>
                                     {
                                         fd.Add(d);
                                     });
                                 });
                             });

                        }

                        var usageNodes = moduleNode.SelectNodes("Usages/Usage");
                        if (usageNodes != null && usageNodes.Count > 0)
                        {
                            foreach (XmlElement usageNode in usageNodes)
                            {
                                string usageCode = usageNode.GetAttribute("Code");
                                // Name, TypeCode, TypeName and Threshold are required: if one is
                                // missing, SelectSingleNode returns null and reading InnerText
                                // throws NullReferenceException.
                                string name = usageNode.SelectSingleNode("Name").InnerText;
                                string typecode = usageNode.SelectSingleNode("TypeCode").InnerText;
                                string typename = usageNode.SelectSingleNode("TypeName").InnerText;
                                // Parsed in the invariant culture, so "2.5" reads as 2.5 whatever
                                // the current culture; non-numeric text throws FormatException.
                                Double threshold = Convert.ToDouble(usageNode.SelectSingleNode("Threshold").InnerText, CultureInfo.InvariantCulture);
                                Boolean canGenerateInvoice = false;
                                if (usageNode.SelectSingleNode("CanGenerateInvoice") != null)
                                {
                                    // Convert.ToBoolean accepts "True" or "false" in any letter
                                    // case, which covers what AddUsageNode writes; other text
                                    // throws FormatException, and an absent element leaves false.
                                    canGenerateInvoice = Convert.ToBoolean(usageNode.SelectSingleNode("CanGenerateInvoice").InnerText);
                                }

                                this.WithUsages(u =>
                                {
                                    u.Add(usageCode)
                                        .WithName(name)
                                        .WithTypeCode(typecode)
                                        .WithTypeName(typename)
                                        .WithThreshold(threshold)
                                        .WithGenerateInvoice(canGenerateInvoice);
                                });
                            }
                        }
                    }
                }
                
                return this;
            }
            catch (XmlException ex)
            {
                throw new XmlException(ex.Message);
            }
        }

        /// <summary>
        /// Emits one Module element per key of Features, in that dictionary's enumeration order,
        /// and returns the root element's markup with no XML declaration.
        /// </summary>
        public string GenerateConfigXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ModuleConfiguration");
            XmlElement moduleRoot = doc.CreateElement("Modules");
            root.AppendChild(moduleRoot);
            doc.AppendChild(root);
            foreach (var module in this.Features)
            {
                var moduleId = module.Key;
                XmlElement moduleNode = doc.CreateElement("Module");
                moduleNode.SetAttribute("Name", this.Modules[moduleId].ModuleName);
                moduleNode.SetAttribute("Code", moduleId);
                moduleNode.SetAttribute("Description", (this.Modules[moduleId].Description ?? string.Empty));
                XmlElement serviceNode = doc.CreateElement("Service");

                // A Service element is appended to every module once any module has a service; a
                // module without its own non-blank ServiceCode gets an empty <Service/>.
                if (this.ModuleService != null && this.ModuleService.Count > 0)
                {
                    moduleNode.AppendChild(serviceNode);

                    if (this.ModuleService.ContainsKey(moduleId) && !string.IsNullOrWhiteSpace(this.ModuleService[moduleId].ServiceCode))
                    {
                        serviceNode.SetAttribute("ServiceCode", this.ModuleService[moduleId].ServiceCode);
                        serviceNode.SetAttribute("ServiceName", this.ModuleService[moduleId].ServiceName);
                        serviceNode.SetAttribute("ServiceDescription", this.ModuleService[moduleId].ServiceDescription);
                    }
                }

                // Features precede Usages inside each Module, and both use the child paths that
                // ReadFromXml selects.
                AddFeatureNode(doc, module.Value, moduleNode);
                AddUsageNode(doc, this.Usages[moduleId], moduleNode);
                moduleRoot.AppendChild(moduleNode);
            }
            return doc.OuterXml;
        }

        private void AddUsageNode(XmlDocument doc, UsageConfig usageConfig, XmlElement moduleNode)
        {
            // The Usages element is appended even when the module has no usages, giving an empty
            // <Usages/>.
            XmlElement usageElem = doc.CreateElement("Usages");
            moduleNode.AppendChild(usageElem);

            foreach (var usage in usageConfig.Usages.Values)
            {
                XmlElement elem = doc.CreateElement("Usage");
                elem.SetAttribute("Code", usage.UsageCode);
                XmlElement subElem = doc.CreateElement("Name");
                subElem.InnerText = usage.UsageName;
                elem.AppendChild(subElem);
                subElem = doc.CreateElement("TypeCode");
                subElem.InnerText = usage.UsageTypeCode;
                elem.AppendChild(subElem);
                subElem = doc.CreateElement("TypeName");
                subElem.InnerText = usage.UsageTypeName;
                elem.AppendChild(subElem);
                subElem = doc.CreateElement("Threshold");
                // Threshold is written in the invariant culture, the form ReadFromXml reads, so 2.5
                // stays "2.5" whatever the current culture.
                subElem.InnerText = usage.Threshold.ToString(CultureInfo.InvariantCulture);
                elem.AppendChild(subElem);
                subElem = doc.CreateElement("CanGenerateInvoice");
                // bool.ToString writes "True" or "False", which the Convert.ToBoolean call in
                // ReadFromXml reads back.
                subElem.InnerText = usage.CanGenerateInvoice.ToString();
                elem.AppendChild(subElem);
                usageElem.AppendChild(elem);
            }
        }

        /// <summary>
        /// Always appends a Features element; for each feature code it takes the name from
        /// DictFeatures and three lists from the feature's tuple: Item1 as privilege key/value
        /// pairs, Item2 as entities and Item3 as data views.
        /// </summary>
        private static void AddFeatureNode(XmlDocument doc, FeatureConfig featureConfig, XmlElement moduleNode)
        {
            XmlElement featureNode = doc.CreateElement("Features");
            moduleNode.AppendChild(featureNode);
            if (featureConfig.Features != null && featureConfig.Features.Count > 0)
            {
                foreach (var feature in featureConfig.Features)
                {
                    XmlElement featureElem = doc.CreateElement("Feature");
                    featureElem.SetAttribute("Code", feature.Key);
                    featureElem.SetAttribute("Name", featureConfig.DictFeatures[feature.Key].FeatureName);
                    featureNode.AppendChild(featureElem);
                    XmlElement privilegesElem = doc.CreateElement("Privileges");
                    featureElem.AppendChild(privilegesElem);
                    foreach (var privilege in featureConfig.Features[feature.Key].Item1)
                    {
                        XmlElement privilegeElem = doc.CreateElement("Privilege");
                        // The privilege id goes in the inner text and name and description go in
                        // attributes, the same split ReadFromXml uses to rebuild privileges.
                        privilegeElem.InnerText = privilege.Key;
                        privilegeElem.SetAttribute("Name", privilege.Value.Name);
                        privilegeElem.SetAttribute("Description", privilege.Value.Description);
                        privilegesElem.AppendChild(privilegeElem);
                    }

                    XmlElement entitiesElem = doc.CreateElement("Entities");
                    featureElem.AppendChild(entitiesElem);
                    foreach (var entity in featureConfig.Features[feature.Key].Item2)
                    {
                        XmlElement entityElem = doc.CreateElement("Entity");
                        entityElem.InnerText = entity;
                        entitiesElem.AppendChild(entityElem);
                    }

                    XmlElement dataviewsElem = doc.CreateElement("DataViews");
                    featureElem.AppendChild(dataviewsElem);
                    foreach (var dataview in featureConfig.Features[feature.Key].Item3)
                    {
                        XmlElement dataviewElem = doc.CreateElement("DataView");
                        dataviewElem.InnerText = dataview;
                        dataviewsElem.AppendChild(dataviewElem);
                    }
                }
            }
        }
    }
}
