/*
 * Keeps a table from usernames to password hashes for the server's accounts. Add hashes each new
 * password with a fresh salt through HashValidator, and Validate checks a login against the stored
 * record. The internal constructor and Serialize convert the table to and from the user elements
 * of the settings XML. A record without a salt is written with no salt attribute and read back
 * with an empty salt, so it stays on the legacy scheme.
 */
using ValteMex.Sftp.Shared.HashGenerators;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml;

namespace ValteMex.Sftp.Shared
{
    [ComVisible(true)]
    [GuidAttribute("EBDBB05C-8E4B-4cd4-A5FF-B4889B1B6A23")]
    public sealed class SftpUsers
    {
        private Dictionary<string, PasswordHash> _users;
        private SHA1CryptoServiceProvider _crypto;
        private readonly IHashValidator hashValidator;

        public SftpUsers()
        {
            _users = new Dictionary<string, PasswordHash>();
            _crypto = new SHA1CryptoServiceProvider();

            this.hashValidator = new HashValidator(new HashGeneratorFactory());
        }

        internal SftpUsers(XmlElement elem) : this()
        {
            foreach (XmlElement childElem in elem.SelectNodes("user"))
            {
                // Assigning through the indexer means a repeated username keeps the last element's
                // record instead of throwing; a missing salt attribute gives an empty string.
                this._users[childElem.GetAttribute("username")] = new PasswordHash()
                {
                    Salt = childElem.GetAttribute("salt"),
                    Hash = childElem.InnerText.Trim()
                };
            }
        }

        public void Clear()
        {
            _users.Clear();
        }

        public int Count
        {
            get
            {
                return _users.Count;
            }
        }

        public void Add(string username, string password)
        {
            // Replaces any existing record for the user, always with a new SHA-512 hash and salt.
            this._users[username] = hashValidator.GenerateHash(password);
        }

        public void Remove(string username)
        {
            if (_users.ContainsKey(username))
            {
                _users.Remove(username);
            }
        }

        public bool ContainsUser(string username)
        {
            return _users.ContainsKey(username);
        }

        public bool Validate(string username, string password)
        {
            // An unknown user fails without any hashing; usernames are compared case-sensitively
            // under the default dictionary comparer.
            if (!_users.ContainsKey(username))
            {
                return false;
            }
            else
            {
                return hashValidator.ValidatePassword(password, _users[username]);
            }
        }

        public IEnumerable<string> GetUsernames()
        {
            // Returns the live key collection, so later changes to the table show through it, and
            // changing the table while it is being enumerated throws.
            return _users.Keys;
        }

        internal void Serialize(XmlElement elem)
        {
            foreach (string userName in this._users.Keys)
            {
                var passwordHash = _users[userName];
                var xmlElement = elem.OwnerDocument.CreateElement("user");
                xmlElement.SetAttribute("username", userName);

                if (!string.IsNullOrEmpty(passwordHash.Salt))
                {
                    xmlElement.SetAttribute("salt", passwordHash.Salt);
                }

                xmlElement.InnerText = passwordHash.Hash;

                elem.AppendChild(xmlElement);
            }
        }
    }
}
