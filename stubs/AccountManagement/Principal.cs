// Stand-in for System.DirectoryServices.AccountManagement, which Mono does not ship: only the members
// that 002 calls, doing their work on an LDAP server (stubs/ldap) with the LDAP client under Mono's
// System.DirectoryServices (Novell.Directory.Ldap). Users and groups are entries of objectClass user
// and group; Enabled is bit 2 of userAccountControl.
// Each server and account keeps one connection open for the life of the process: closing a connection,
// or finalizing one, makes that client abort its reader thread, which can bring Mono down.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Novell.Directory.Ldap;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine, Domain, ApplicationDirectory }

    public enum IdentityType { SamAccountName, Name, UserPrincipalName, DistinguishedName, Sid, Guid }

    public class PrincipalExistsException : Exception
    {
        public PrincipalExistsException(string message) : base(message) { }
    }

    /// <summary>
    /// The directory server (name), the container the principals live in, and the account that binds.
    /// </summary>
    public class PrincipalContext : IDisposable
    {
        private static readonly Dictionary<string, LdapConnection> connections = new Dictionary<string, LdapConnection>();
        // Entries handed to the caller stay referenced, so their connections are never finalized.
        private static readonly List<DirectoryEntry> handedOut = new List<DirectoryEntry>();
        private readonly string name, container, userName, password;

        public PrincipalContext(ContextType contextType, string name, string container, string userName, string password)
        {
            this.name = name;
            this.container = container;
            this.userName = userName;
            this.password = password;
        }

        internal string Container { get { return container; } }

        /// <summary>The open connection bound as this account, or as another one (key "verify").</summary>
        internal LdapConnection Connection(string purpose = "")
        {
            lock (connections)
            {
                string key = purpose + "|" + name + "|" + userName + "|" + password;
                LdapConnection connection;
                if (!connections.TryGetValue(key, out connection) || !connection.Connected)
                {
                    connection = new LdapConnection();
                    connection.Connect(name, 389);
                    if (purpose == "")
                        connection.Bind(userName, password);
                    connections[key] = connection;
                }
                return connection;
            }
        }

        /// <summary>Binds the verification connection as the given account; throws when the password is wrong.</summary>
        internal void VerifyPassword(string dn, string pass)
        {
            LdapConnection connection = Connection("verify");
            lock (connection)
                connection.Bind(dn, pass);
        }

        internal DirectoryEntry Entry(string dn)
        {
            DirectoryEntry entry = new DirectoryEntry("LDAP://" + name + "/" + dn, userName, password);
            lock (handedOut)
                handedOut.Add(entry);
            return entry;
        }

        /// <summary>Entries of the class under the container that match the filter.</summary>
        internal List<LdapEntry> Find(string objectClass, string filter)
        {
            LdapSearchResults results = Connection().Search(container, LdapConnection.SCOPE_SUB, "(&(objectClass=" + objectClass + ")" + filter + ")", null, false);
            List<LdapEntry> entries = new List<LdapEntry>();
            while (results.hasMore())
                entries.Add(results.next());
            return entries;
        }

        internal LdapEntry FindOne(string objectClass, IdentityType identityType, string value)
        {
            string v = Escape(value), filter;
            switch (identityType)
            {
                case IdentityType.SamAccountName: filter = "(sAMAccountName=" + v + ")"; break;
                case IdentityType.UserPrincipalName: filter = "(userPrincipalName=" + v + ")"; break;
                case IdentityType.Name: filter = "(cn=" + v + ")"; break;
                default: filter = "(|(sAMAccountName=" + v + ")(userPrincipalName=" + v + ")(cn=" + v + "))"; break;
            }
            List<LdapEntry> entries = Find(objectClass, filter);
            if (entries.Count > 1)
                throw new InvalidOperationException("Multiple principals match " + value);
            return entries.Count == 0 ? null : entries[0];
        }

        /// <summary>Escapes a value for an LDAP filter (RFC 4515).</summary>
        internal static string Escape(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '(' || c == ')' || c == '\\' || c == '\0')
                    sb.AppendFormat("\\{0:x2}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>The connections stay open for the next context (see the top of this file).</summary>
        public void Dispose() { }
    }

    /// <summary>
    /// A directory entry read or written through its attributes; a new one is added on the first Save.
    /// </summary>
    public abstract class Principal
    {
        private readonly string objectClass;
        private readonly Dictionary<string, string> changes = new Dictionary<string, string>();
        internal LdapEntry entry;
        internal PrincipalContext context;

        protected Principal(PrincipalContext context, string objectClass)
        {
            this.context = context;
            this.objectClass = objectClass;
        }

        internal string DistinguishedName { get { return entry.DN; } }

        protected string Get(string attribute)
        {
            if (changes.ContainsKey(attribute))
                return changes[attribute];
            LdapAttribute value = entry == null ? null : entry.getAttribute(attribute);
            return value == null ? null : value.StringValue;
        }

        protected void Set(string attribute, string value)
        {
            changes[attribute] = value;
        }

        public string Name { get { return Get("cn"); } set { Set("cn", value); } }
        public string SamAccountName { get { return Get("sAMAccountName"); } set { Set("sAMAccountName", value); } }
        public string DisplayName { get { return Get("displayName"); } set { Set("displayName", value); } }

        public object GetUnderlyingObject()
        {
            return context.Entry(entry.DN);
        }

        /// <summary>Adds the entry under the context's container, or writes the changed attributes.</summary>
        public void Save(PrincipalContext context)
        {
            this.context = context;
            LdapConnection connection = context.Connection();
            List<LdapModification> mods = new List<LdapModification>();
            BeforeCommit(entry == null, mods);
            string dn;
            if (entry == null)
            {
                dn = "CN=" + EscapeRdn(Name) + "," + context.Container;
                LdapAttributeSet attributes = new LdapAttributeSet();
                attributes.Add(new LdapAttribute("objectClass", objectClass));
                foreach (KeyValuePair<string, string> change in changes)
                    if (!string.IsNullOrEmpty(change.Value))
                        attributes.Add(new LdapAttribute(change.Key, change.Value));
                connection.Add(new LdapEntry(dn, attributes));
            }
            else
            {
                dn = entry.DN;
                // The name is the entry's RDN, fixed when it is added.
                foreach (KeyValuePair<string, string> change in changes)
                {
                    if (change.Key == "cn")
                        continue;
                    if (!string.IsNullOrEmpty(change.Value))
                        mods.Add(new LdapModification(LdapModification.REPLACE, new LdapAttribute(change.Key, change.Value)));
                    else if (entry.getAttribute(change.Key) != null)
                        mods.Add(new LdapModification(LdapModification.DELETE, new LdapAttribute(change.Key)));
                }
                if (mods.Count > 0)
                    connection.Modify(dn, mods.ToArray());
            }
            entry = connection.Read(dn);
            changes.Clear();
        }

        internal virtual void BeforeCommit(bool creating, List<LdapModification> mods) { }

        public void Delete()
        {
            context.Connection().Delete(entry.DN);
            entry = null;
        }

        /// <summary>Groups whose member attribute holds this principal.</summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            List<Principal> groups = new List<Principal>();
            foreach (LdapEntry group in context.Find("group", "(member=" + PrincipalContext.Escape(DistinguishedName) + ")"))
                groups.Add(new GroupPrincipal(context, group));
            return new PrincipalSearchResult<Principal>(groups);
        }

        private static string EscapeRdn(string value)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (",+\"\\<>;=".IndexOf(c) >= 0 || (c == '#' && i == 0) || (c == ' ' && (i == 0 || i == value.Length - 1)))
                    sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>
    {
        private readonly List<T> items;

        internal PrincipalSearchResult(List<T> items) { this.items = items; }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
