/*
 * Plain data shapes for a named pickup list and its entries, each an item id, item name and
 * description.
 */
using System;
using System.Collections.Generic;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// A pickup list with its values.
    /// </summary>
    public class PickuplistDTO
    {
        public Guid id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Left null unless set.
        /// </summary>
        public IEnumerable<PickuplistValueDTO> values { get; set; }
    }

    public class PickuplistValueDTO
    {
        public string item_id { get; set; }
        public string item_name { get; set; }
        public string description { get; set; }
    }
}
