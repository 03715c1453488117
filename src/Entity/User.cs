/*
 * Builds the logged-in user from a login reply already split into fields, taking each value by
 * fixed position, and stores it in the static LoginUser, which every new instance overwrites.
 */
using System;

namespace MateOn.Entity
{
    public class User
    {
        static public User LoginUser;
        public string uid;
        public string name;
        public string nick;
        public string phone;
        public string ticket;
        public string cyNum;

        public string id;
        public char status;

        public User(string[] tmp, bool isOffline)
        {
            this.uid = tmp[2];
            this.name = tmp[3];
            if(tmp[4].Equals("%00"))
                this.nick = tmp[3];
            else
            {
                this.nick = tmp[4];
                // %20 is decoded before %25 so that an escaped percent stays literal: "a%2520b"
                // becomes "a%20b", not "a b".
                this.nick = this.nick.Replace("%20", " ");
                this.nick = this.nick.Replace("%25", "%");
            }
            this.phone = tmp[5].Equals("%00") ? "" : tmp[5];
            this.ticket = tmp[7];
            this.cyNum = tmp[8];
            if (tmp[12] == "N")
                id = tmp[14];
            else
                id = tmp[15];
            this.status = isOffline ? 'X' : 'O';

            LoginUser = this;
        }
    }
}
