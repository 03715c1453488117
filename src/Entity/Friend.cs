/*
 * Represents one buddy-list contact, parsed from a space-split server line whose fields 4 to 13
 * hold type, ids, names and profile data, with "%00" meaning empty. Constructing a Friend also
 * registers it in one of two static lists: BlockFriendList when the third character of type is
 * '1', otherwise FriendList. The static lookups search only FriendList. StartChatForm adds an
 * entry to the main form's chat menu that brings chatForm to the front, and FinishChatForm removes
 * it again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;

namespace MateOn.Entity
{
    public class Friend
    {
        public static List<Friend> FriendList = new List<Friend>();
        public static List<Friend> BlockFriendList = new List<Friend>();

        public string type;
        public string id;
        public string uid;
        public string name;
        public string nick;
        public string phone;
        public string email;
        public string birthday;
        public string cyNum;
        public bool bLunar;
        /// <summary>
        /// Status letter; it starts as 'X', which ImageHandle maps to image slot 3.
        /// </summary>
        public char status;
        public TreeNode node;
        public Group owner;
        public ChatForm chatForm; // chatForm 이 NULL 이면, 대화 중을 안하고 있다는 뜻
        public bool reverseReject;
        public MenuItem menu;

        /// <summary>
        /// nick falls back to name when field 8 is "%00". Otherwise %20 becomes a space before %25
        /// becomes %, so "a%2520b" ends up as "a%20b". Field 13 equal to "2" sets bLunar, and the
        /// finished object is added to one of the static lists.
        /// </summary>
        public Friend(string[] tmp)
        {
            type = tmp[4];
            id = tmp[5];
            uid = tmp[6];
            name = tmp[7];
            if (tmp[8] == "%00")
                nick = name;
            else
            {
                nick = tmp[8];
                nick = nick.Replace("%20", " ");
                nick = nick.Replace("%25", "%");
            }
            phone = (tmp[9] == "%00") ? "" : tmp[9];
            email = (tmp[10] == "%00") ? "" : tmp[10];
            birthday = (tmp[11] == "%00") ? "" : tmp[11];
            cyNum = (tmp[12] == "%00") ? "" : tmp[12];
            if (tmp[13] == "2")
                bLunar = true;
            else
                bLunar = false;
            status = 'X';
            if (IsBlock())
                BlockFriendList.Add(this);
            else
                FriendList.Add(this);
            reverseReject = false;
        }

        // 친구가 차단 친구인지 아닌지 리턴(차단 친구이면 true)
        private bool IsBlock()
        {
            // Throws if type has fewer than three characters.
            return type[2] == '1';
        }

        /// <summary>
        /// 0 gives name, 1 nick, 2 name and id, 3 name and nick, with a space between the two
        /// parts; any other value falls back to name. For example, with name Kim and id k1, mode 2
        /// gives "Kim k1".
        /// </summary>
        public string GetShowName(int howToNickShow)
        {
            if (howToNickShow == 0)
                return name;
            else if (howToNickShow == 1)
                return nick;
            else if (howToNickShow == 2)
                return name + " " + id;
            else if (howToNickShow == 3)
                return name + " " + nick;
            else
                return name;
        }

        public string GetShowName()
        {
            return GetShowName(MainForm.main.howToFriendNameShow);
        }

        /// <summary>
        /// Returns the first match or null; blocked friends are never found by this lookup or by
        /// GetFriendByID.
        /// </summary>
        public static Friend GetFriendByUID(string uid)
        {
            foreach (Friend f in FriendList)
            {
                if (f.uid == uid)
                {
                    return f;
                }
            }
            return null;
        }

        public static Friend GetFriendByID(string id)
        {
            foreach (Friend f in FriendList)
            {
                if (f.id == id)
                {
                    return f;
                }
            }
            return null;
        }

        public void StartChatForm()
        {
            menu = new MenuItem();
            // The menu text is the display name at the time of the call and is not updated later.
            menu.Text = GetShowName();
            MainForm.main.selectChatMenu.MenuItems.Add(menu);

            menu.Click += new EventHandler(MenuClick);
        }

        public void MenuClick(object sender, EventArgs e)
        {
            chatForm.Activate();
        }

        public void FinishChatForm()
        {
            MainForm.main.selectChatMenu.MenuItems.Remove(menu);
        }

        /// <summary>
        /// An empty cyNum gives an empty string; otherwise cyNum is appended to a fixed address.
        /// </summary>
        public string GetCYURL()
        {
            if (cyNum == "")
                return "";
            else
                return "http://swing.cyworld.com/home/hmintro.asp?hpid=" + cyNum;
        }
    }
}
