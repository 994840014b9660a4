/*
 * Plain mutable holders for configuration values: one describes a data-source container by key,
 * type, configuration text and a default flag, the other ties an identifier to a list of map
 * entries. Properties only read and write their backing fields, with no validation.
 */
using System.Collections.Generic;

namespace BELLAREN.AppCommon.Configuration
{
    public class ContainerConfiguration
    {
        private string dataSourceConfiguration;
        private string dataSourceType;
        private bool isDefault;
        private string key;

        public string DataSourceConfiguration { get => this.dataSourceConfiguration; set => this.dataSourceConfiguration = value; }
        public string DataSourceType { get => this.dataSourceType; set => this.dataSourceType = value; }
        public bool IsDefault { get => this.isDefault; set => this.isDefault = value; }
        public string Key { get => this.key; set => this.key = value; }
    }

    public class ContainerPodmiotMappingConfiguration
    {
        private string podmiotId;
        private List<ContainerPodmiotMapConfiguration> map;

        public string PodmiotId { get => this.podmiotId; set => this.podmiotId = value; }
        
        /// <summary>
        /// Map stays null until assigned, and the list reference is stored as given, so code
        /// holding the same list sees later changes.
        /// </summary>
        public List<ContainerPodmiotMapConfiguration> Map { get => this.map; set => this.map = value; }
    }
}
