/*
 * Plain entity of auto-properties, extending BaseEntity, that stores a titled text record with a
 * send time and an int state; nothing here checks or limits any value.
 */
using PalGain.Core;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace peltaRia.Data.Domain.Backstage
{
    public class EmileInfo : BaseEntity
    {
        public int Type { get; set; }
        
        public string Explain { get; set; }

        public string  Title { get; set; }

        public string Boody { get; set; }

        public string EmileName { get; set; }

        public DateTime SendOutDatetime { get; set; }

        public int EmileState { get; set; }


        public string EmileNews { get; set; }

        /// <summary>
        /// Generic string slots that have no fixed meaning in this class.
        /// </summary>
        public string Column1 { get; set; }
        public string Column2 { get; set; }
        public string Column3 { get; set; }

    }
}
