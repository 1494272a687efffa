/*
 * Copies eleven fields between the EmileInfo domain record and a flat view-model, in both
 * directions, through two static methods. Each method builds a new object and fills it only when
 * its input is not null. A null input therefore yields an object holding only default values,
 * never null. No field is converted or checked on the way through.
 */
using PalGain.Core;
using peltaRia.Data.Domain.Backstage;
using System;
using System.Web;

namespace peltaRia.Models.Home
{
    public class EmeilInfoModel
    {
        public int Type { get; set; }

        public string Explain { get; set; }

        public string Title { get; set; }

        public string Boody { get; set; }

        public string EmileName { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so a model built from a null entity holds
        /// DateTime.MinValue here, and ToEntity then writes that value into the new record.
        /// </summary>
        public DateTime SendOutDatetime { get; set; }

        public int EmileState { get; set; }

        public string EmileNews { get; set; }

        public string Column1 { get; set; }

        public string Column2 { get; set; }

        public string Column3 { get; set; }


        /// <summary>
        /// Returns a model whose strings are null, Type and EmileState are zero and SendOutDatetime
        /// is DateTime.MinValue when the entity is null.
        /// </summary>
        public static EmeilInfoModel FromEntity(EmileInfo info)
        {
            var emeilInfoModel = new EmeilInfoModel();

            if (info != null)
            {
                emeilInfoModel.Boody = info.Boody;
                emeilInfoModel.Type = info.Type;
                emeilInfoModel.Title = info.Title;
                emeilInfoModel.Explain = info.Explain;
                emeilInfoModel.EmileName = info.EmileName;
                emeilInfoModel.SendOutDatetime = info.SendOutDatetime;
                emeilInfoModel.EmileState = info.EmileState;
                emeilInfoModel.EmileNews = info.EmileNews;
                emeilInfoModel.Column1 = info.Column1;
                emeilInfoModel.Column2 = info.Column2;
                emeilInfoModel.Column3 = info.Column3;

            }
            return emeilInfoModel;
        }


        /// <summary>
        /// Reverse mapping. It must copy the same eleven fields as FromEntity above, or a round
        /// trip loses a value. A null model still yields a new, empty record.
        /// </summary>
        public static EmileInfo ToEntity(EmeilInfoModel info)
        {
            // Any EmileInfo member not assigned below keeps whatever default the EmileInfo
            // constructor gives it.
            var emeilInfo = new EmileInfo();

            if (info != null)
            {
                emeilInfo.Boody = info.Boody;
                emeilInfo.Type = info.Type;
                emeilInfo.Title = info.Title;
                emeilInfo.Explain = info.Explain;
                emeilInfo.EmileName = info.EmileName;
                emeilInfo.SendOutDatetime = info.SendOutDatetime;
                emeilInfo.EmileState = info.EmileState;
                emeilInfo.EmileNews = info.EmileNews;
                emeilInfo.Column1 = info.Column1;
                emeilInfo.Column2 = info.Column2;
                emeilInfo.Column3 = info.Column3;

            }
            return emeilInfo;
        }
    }
}
