/*
 * Holds one product record as strings: an id, a name, three image fields, a type, a size and its
 * parent's id and name. The constructor takes the parent name before the size, unlike the field
 * order. ToString returns the Id.
 */
using System;


	public struct EditProductData {
		
		public string Id;
		public string Name;
		public string MinImage;
		public string PutieImage;
		public string BigImage;
		public string Type;
		public string ParentId;
		public string Size;
		public string ParentName;

		
		public EditProductData (string _id, string _name, string _minimage, string _putieimage, string _bigimage, string _type, string _parendid, string _parentname, string _size) {
			this.Id = _id;
			this.Name = _name;
			this.MinImage = _minimage;
			this.PutieImage = _putieimage;
			this.BigImage = _bigimage;
			this.Type = _type;
			this.ParentId = _parendid;
			this.ParentName = _parentname;
			this.Size = _size;
		}
		
		public override string ToString () {
			return Id;
		}
	}
