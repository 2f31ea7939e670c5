// Stand-in for the NFC_USB card reader plugin's NFCController (a card reader is a device: the card comes from the user).
// Setting NFCController.CardId (and BrandId) holds a card to the reader (the Player or a test does it); an open reader reads
// it on the next frame. ShowWrite logs what it would write and keeps it on the card for reading back.
using UnityEngine;
using UnityEngine.Events;

namespace NFC_USB
{
    public class NFCController : MonoBehaviour
    {
        public static NFCController Init;

        static string cardId = "";
        static bool presented;

        // Id of the card held to the reader; each set is a new tap (empty: no card).
        public static string CardId
        {
            get { return cardId; }
            set { cardId = value ?? ""; presented = cardId.Length > 0; }
        }

        // Brand id stored on the card, read along with its id.
        public static string BrandId = "";

        UnityAction<string, string> onRead;
        bool background;

        // Waits for one card and reads its id.
        public static void Show(UnityAction<string> callBack)
        {
            Open(false, (id, brand) => { if (callBack != null) callBack(id); });
        }

        // Waits for one card and reads its id and brand id.
        public static void Show(UnityAction<string, string> callBack)
        {
            Open(false, callBack);
        }

        // Keeps reading: every card tapped from now on is read.
        public static void ShowBackground(UnityAction<string> callBack)
        {
            Open(true, (id, brand) => { if (callBack != null) callBack(id); });
        }

        // Writes an id to the card on the reader.
        public static void ShowWrite(string id)
        {
            Debug.Log("[NFC_USB] write card id: " + id);
            cardId = id ?? "";
        }

        static void Open(bool background, UnityAction<string, string> callBack)
        {
            if (!Init) Init = new GameObject("NFCController").AddComponent<NFCController>();
            Init.background = background;
            Init.onRead = callBack;
        }

        void Update()
        {
            if (!presented || onRead == null) return;
            presented = false;
            var callBack = onRead;
            if (!background) Destroy(gameObject);
            callBack(cardId, BrandId);
        }

        void OnDestroy()
        {
            if (Init == this) Init = null;
        }
    }
}
