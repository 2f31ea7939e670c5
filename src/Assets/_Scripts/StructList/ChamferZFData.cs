/// <summary>
/// Holds an id, title, source and large-image string for one entry; ToString returns only the Id.
/// </summary>
public struct ChamferZFData {

    public string Id;
	public string Title;
	public string Src;
	public string BigImage;
	
	public ChamferZFData (string _id, string _title, string _src, string _bigimage) {
		this.Id = _id;
		this.Title = _title;
		this.Src = _src;
		this.BigImage = _bigimage;
	}
	public override string ToString () {
		return Id;
	}
}
