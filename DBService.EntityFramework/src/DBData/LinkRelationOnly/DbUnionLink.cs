/*
 * Holds a link between two DBParam values, stored as InitiativeParam and PassivityParam, plus a
 * list of Match entries; each Match pairs an index and an int value of the initiative parameter
 * with a union member id. Every member is a plain get/set over its field, with no validation or
 * change notification.
 */
using System.Collections.Generic;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbUnionLink
    {
        private DBParam       _initiativeParam;
        private DBParam       _passivityParam;
        /// <summary>
        /// Starts as null, so a list must be assigned before Matchings can be iterated or added to.
        /// </summary>
        private List<Match>   _matchings;
        public  DBParam       InitiativeParam
        {
            get { return _initiativeParam; }
            set { _initiativeParam = value; }
        }

        public DBParam   PassivityParam
        {
            get { return _passivityParam; }
            set { _passivityParam = value; }
        }

        public List<Match>    Matchings
        {
            get { return _matchings; }
            set { _matchings = value; }
        }

        public class Match
        {
            private int   _index;
            private int   _initiativeParamValue;
            private int  _unionMemberId;

            public int Index
            {
                get { return _index; }
                set { _index = value; }
            }

            public int InitiativeParamValue
            {
                get { return _initiativeParamValue; }
                set { _initiativeParamValue = value; }
            }

            public int UnionMemberId
            {
                get { return _unionMemberId; }
                set { _unionMemberId = value; }
            }
        }
    }
}
