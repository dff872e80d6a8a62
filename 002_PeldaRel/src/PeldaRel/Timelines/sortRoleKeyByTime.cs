/*
 * Comparer that orders path keys by their time, earliest first.
 */
using System.Collections.Generic;

namespace PeldaRel.Timelines {
	class sortRoleKeyByTime : IComparer<RoleNaviPathKey> {
		public int Compare ( RoleNaviPathKey x, RoleNaviPathKey y ) {
			return x.time.CompareTo ( y.time );
		}
	}
}
