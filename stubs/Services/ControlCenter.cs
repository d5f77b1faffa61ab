// Stand-in for PriveLio's ControlCenter (push messages from the maker's server): there is no server, so a
// message arrives only when handed in with Deliver (by the Player or a test). Using a message gives its gift
// to the wallet when the gift is hints; paid items (ad free, packages...) are left to billing, which refuses.
using System;

namespace PriveLio
{
    public static class ControlCenter
    {
        public class Msg
        {
            public string idx;
            public string title;
            public string desc;
            public string item;
            public string amount;
            public string url;
        }

        public static event Action<Msg> OnMessageArrived;

        public static void Deliver(Msg msg)
        {
            if (OnMessageArrived != null)
            {
                OnMessageArrived(msg);
            }
        }

        public static void UseMessage(Msg msg)
        {
            int amount;
            if (msg.item == "hint" && int.TryParse(msg.amount, out amount) && amount > 0)
            {
                Wallet.Gain(msg.item, amount, "push");
                Wallet.Save();
            }
        }
    }
}
