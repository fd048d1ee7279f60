/*
 * Carries a data source's id and name, its content and content type, its built-in query sources,
 * and a list of named parameter values as a data contract. Every property is a DataMember, and
 * both classes are also marked Serializable.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.Reporting.DataSources.Model.ViewModel
{
    [DataContract, Serializable]
    public class SourceContentViewModel
    {
        [DataMember]
        public string DataSource_Id { get; set; }

        [DataMember]
        public string DataSource_Name { get; set; }

        [DataMember]
        public string SourceContent_Id { get; set; }

        [DataMember]
        public string SourceContent { get; set; }

        [DataMember]
        public string SourceContentTypes { get; set; }

        [DataMember]
        public string BuiltInQuerySources { get; set; }

        [DataMember]
        public List<Parameters> parameters { get; set; }

        public SourceContentViewModel()
        {
            // The list starts empty instead of null. DataContractSerializer does not run
            // constructors, so a deserialized instance can still hold null.
            parameters = new List<Parameters>();
        }
    }

    [DataContract, Serializable]
    public class Parameters
    {
        [DataMember]
        public string ParamName { get; set; }

        [DataMember]
        public string ParamValue { get; set; }
    }
}
#pragma warning restore 1591
