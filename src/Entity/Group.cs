/*
 * Keeps the friend groups in one static list. Each group is built from a split record whose fields
 * 5 and 6 hold its id and name, and it adds itself to the list. Friends are attached by uid
 * through AddFriend. Sort orders the groups by name and moves the group named "기타" to the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MateOn.Entity {
    public class Group {
        public static List<Group> GroupList = new List<Group>();

        public string groupID;
        public string name;
        public List<Friend> friendList;
        public TreeNode node;

        /// <summary>
        /// tmp must hold at least seven fields. "%20" in the name becomes a space, so "My%20Team"
        /// becomes "My Team".
        /// </summary>
        public Group(string[] tmp) {
            friendList = new List<Friend>();
            groupID = tmp[5];
            name = tmp[6];
            name = name.Replace("%20", " ");
            GroupList.Add(this);
        }

        /// <summary>
        /// Linear search that returns the first group with the id, or null when there is none.
        /// </summary>
        public static Group GetGroup(string gid) {
            foreach (Group group in GroupList) {
                if (group.groupID == gid) {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing when either the friend or the group is unknown. Otherwise it links both
        /// ways: the group lists the friend and the friend's owner is set to the group.
        /// </summary>
        public static void AddFriend(string gid, string uid) {
            Friend friend = Friend.GetFriendByUID(uid);
            Group group = GetGroup(gid);
            if (friend != null && group != null) {
                group.friendList.Add(friend);
                friend.owner = group;
            }
        }

        /// <summary>
        /// Selection sort: each pass takes the smallest name still left in GroupList and moves it
        /// to the new list. On equal names the one met first wins, because only a strictly greater
        /// name is replaced. Names "B", "A", "기타" come out as A, B, 기타.
        /// </summary>
        public static void Sort() {
            int size = GroupList.Count;
            List<Group> sorted = new List<Group>();
            for (int i = 0; i < size; i++) {
                Group smallest = null;
                foreach (Group group in GroupList) {
                    if (smallest == null)
                        smallest = group;
                    else {
                        if (smallest.name.CompareTo(group.name) > 0) {
                            smallest = group;
                        }
                    }
                }
                GroupList.Remove(smallest);
                sorted.Add(smallest);

            }
            //기타 그룹은 항상 제일 아래에 위치.
            foreach (Group group in sorted) {
                if (group.name == "기타") {
                    // Remove and Add change the list being enumerated, so the loop has to break at
                    // once.
                    sorted.Remove(group);
                    sorted.Add(group);
                    break;
                }
            }
            // GroupList now points to a new list; anyone still holding the old one holds an empty
            // list.
            GroupList = sorted;
        }
    }
}
