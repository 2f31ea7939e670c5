/*
 * Pairs an id with its list of LMoveData points; ToString returns the Id.
 */
using System.Collections.Generic;
using UnityEngine;

	public struct LayoutMoveData {
		
		public string Id;
		public List<LMoveData> MoveList;
	
	public LayoutMoveData (string _id, List<LMoveData> _movelist) {
			this.Id = _id;
			this.MoveList = _movelist;
		}
		
		public override string ToString () {
			return Id;
		}
	}
