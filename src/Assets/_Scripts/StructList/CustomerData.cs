/// <summary>
/// Holds a customer's id, name, phone and address as strings; ToString returns only the Id, so
/// printing the struct shows just the identifier.
/// </summary>
public struct CustomerData
{ 
    public string Id;
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    public CustomerData(string _id, string _customername, string _customerphone,string _customeraddress)
    {
        this.Id = _id;
        this.CustomerName = _customername;
        this.CustomerPhone = _customerphone;
        this.CustomerAddress = _customeraddress;
    }
    public override string ToString()
    {
        return Id;
    }
}
