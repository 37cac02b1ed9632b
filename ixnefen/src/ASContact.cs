/*
 * Holds a contact's name, phone and nickname, and converts them to and from a string dictionary
 * that uses the same three keys.
 */
using System.Collections.Generic;

namespace ixnefen
{
    public class ASContact
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string nickname { get; set; }

        public ASContact()
        {
            name = "";
            phone = "";
            nickname = "";
        }

        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>
            {
                { "name", name },
                { "phone", phone },
                { "nickname", nickname }
            };
        }

        /// <summary>
        /// Every key must be present, because the dictionary indexer throws when one is missing.
        /// Output from ToDictionary always meets this.
        /// </summary>
        public void FromDictionary(Dictionary<string, string> dict)
        {
            name = dict["name"];
            phone = dict["phone"];
            nickname = dict["nickname"];
        }
    }
}
