/*
 * Plain record for one row of statistics: a string item label followed by int fields, with no
 * behaviour.
 */
using System.Web;

namespace peltaRia.Models.Backstage
{
    public class StatInfo
    {
        /// <summary>
        /// item is the only string field; every other property is an int that defaults to 0.
        /// </summary>
        public string item { get; set; }

        public int blood_p1 { get; set; }

        public int blood_p2 { get; set; }

        public int blood_p3 { get; set; }

        public int cell_p1 { get; set; }

        public int cell_p2 { get; set; }

        public int cell_p3 { get; set; }

        public int cell2_p1 { get; set; }

        public int cell2_p2 { get; set; }

        public int cell2_p3 { get; set; }

        public int abo { get; set; }

        public int d { get; set; }

        public int filter { get; set; }

        public int filter2 { get; set; }
        public int jiaochablood { get; set; }
    }
}
