// UI脚本引用的命名空间(其中的类未在这些应用中使用)
namespace UGUI { }
namespace UGUIDynamicText { }
namespace UnEvent { }
