/*
 * Keeps an undo/redo history on disk, one file per step named by its position, each file holding
 * the state before (pro) and after (next) a change.
 */
using UnityEngine;
using System.IO;

public class RedoController {

    /// <summary>
    /// Index is the number of steps currently applied, and Count is the number of steps stored.
    /// </summary>
    private int Index = 0;
    private int Count = 0;
    private string FilePath;
    private bool frist = true;
    private bool last = true;
    /// <summary>
    /// Every new controller deletes any earlier history in the redo temp folder.
    /// </summary>
    public RedoController() {
        FilePath = GlobalClass.GetApp_Temp() + "/redo";
        if (Directory.Exists(FilePath))
            Directory.Delete(FilePath, true);
        Directory.CreateDirectory(FilePath);


    }

    /// <summary>
    /// True when there is nothing to undo; Last is true when there is nothing to redo.
    /// </summary>
    public bool Frist {
        get {
            if (Index == 0) {
                return true;
            }
            else {
                return false;
            }
        }
    }

    public bool Last {
        get {
            if (Index == Count) {
                return true;
            }
            else {
                return false;
            }
        }
    }

    //新增重做点
    public void AddRedo(PavingStruct _pro, PavingStruct _next) {
        WriteFile(new SaveNode() { pro = _pro, next = _next });
    }

    //下一步
    public PavingStruct Redo() {
        // Returns the after-state of step Index and moves forward, or null at the end.
        if (Count > Index) {
            PavingStruct _next = ReadFile(Index.ToString()).next;
            Index++;
            return _next;
        }
        return null;
    }

    //上一步
    public PavingStruct Undo() {
        // Steps back first, then returns that step's before-state.
        if (Index > 0) {
            Index--;
            PavingStruct _pro = ReadFile(Index.ToString()).pro;
            return _pro;
        }
        return null;
    }
    private SaveNode ReadFile(string Name) {
        string path = FilePath + "/" + Name;
        Debug.Log(path);
        if (File.Exists(path)) {
            return PressData.DescSerialization<SaveNode>(File.ReadAllBytes(path));
        }
        return null;
    }
    private void WriteFile(SaveNode sn) {
        // Adding a step after an undo drops the undone steps. With three steps and two undos
        // (Index 1), files 1 and 2 are deleted, the new step becomes file 1, and Count and Index
        // become 2.
        if (Count > Index) {
            for (int i = Index; i < Count; i++) {
                string _fpath = FilePath + "/" + i.ToString();
                if (File.Exists(_fpath)) {
                    File.Delete(_fpath);
                }
            }
            Count = Index;
        }
        File.WriteAllBytes(FilePath + "/" + Index.ToString(), PressData.Serialization<SaveNode>(sn));
        Count += 1;
        Index = Count;
        Debug.Log("index:" + Index + "  count:" + Count);
    }
    [System.Serializable]
    public class SaveNode {
        public PavingStruct pro;
        public PavingStruct next;
    }
}
