/*
 * Holds one memo's date, friend, text and length as public fields.
 */
namespace MateOn.Entity
{
    public class Memo
    {
        public string date;
        public Friend friend;
        public string content;
        public int length;
    }
}
