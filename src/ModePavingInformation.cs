/*
 * Groups a paving's name and number with its product names, all set by one constructor.
 */
using System.Collections;
public struct ModePavingInformation {
    public string PavingName;
    public string PavingNum;
    public ArrayList ProductNames;

    public ModePavingInformation(string pavingName, string pavingNum, ArrayList productNames) {
        PavingName = pavingName;
        PavingNum = pavingNum;
        // Keeps the caller's list reference rather than a copy, so every copy of this struct
        // shares one list.
        ProductNames = productNames;
    }
}
