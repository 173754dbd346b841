// Stand-in for System.DirectoryServices.AccountManagement, which Mono does not ship: only the members
// that 002 calls, doing their work on an LDAP server (stubs/ldap) through Mono's System.DirectoryServices.
// Users and groups are entries of objectClass user and group; Enabled is bit 2 of userAccountControl.
using System.Collections;
using System.Collections.Generic;
using System.Text;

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
        private readonly string name, container, userName, password;
        // Every entry and searcher opened through this context, closed with it: Mono's LDAP
        // connections must not be left to their finalizers.
        private readonly List<IDisposable> opened = new List<IDisposable>();

        public PrincipalContext(ContextType contextType, string name, string container, string userName, string password)
        {
            this.name = name;
            this.container = container;
            this.userName = userName;
            this.password = password;
        }

        internal string Container { get { return container; } }

        private T Opened<T>(T item) where T : IDisposable
        {
            opened.Add(item);
            return item;
        }

        internal DirectoryEntry Entry(string dn)
        {
            return EntryAs(dn, userName, password);
        }

        internal DirectoryEntry EntryAs(string dn, string user, string pass)
        {
            return Opened(new DirectoryEntry("LDAP://" + name + "/" + dn, user, pass));
        }

        /// <summary>Entries of the class under the container that match the filter.</summary>
        internal List<DirectoryEntry> Find(string objectClass, string filter)
        {
            DirectorySearcher searcher = Opened(new DirectorySearcher(Entry(container), "(&(objectClass=" + objectClass + ")" + filter + ")"));
            List<DirectoryEntry> entries = new List<DirectoryEntry>();
            foreach (SearchResult result in Opened(searcher.FindAll()))
                entries.Add(Opened(result.GetDirectoryEntry()));
            return entries;
        }

        internal DirectoryEntry FindOne(string objectClass, IdentityType identityType, string value)
        {
            string v = Escape(value), filter;
            switch (identityType)
            {
                case IdentityType.SamAccountName: filter = "(sAMAccountName=" + v + ")"; break;
                case IdentityType.UserPrincipalName: filter = "(userPrincipalName=" + v + ")"; break;
                case IdentityType.Name: filter = "(cn=" + v + ")"; break;
                default: filter = "(|(sAMAccountName=" + v + ")(userPrincipalName=" + v + ")(cn=" + v + "))"; break;
            }
            List<DirectoryEntry> entries = Find(objectClass, filter);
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

        public void Dispose()
        {
            foreach (IDisposable item in opened)
            {
                // Mono's LDAP client can throw NullReferenceException while it closes a connection,
                // when its reader thread has already seen the socket close; the connection is closed.
                try { item.Dispose(); }
                catch (NullReferenceException) { }
            }
            opened.Clear();
        }
    }

    /// <summary>
    /// A directory entry read or written through its attributes; a new one is added on the first Save.
    /// </summary>
    public abstract class Principal
    {
        private readonly string objectClass;
        private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
        internal DirectoryEntry entry;
        internal PrincipalContext context;

        protected Principal(PrincipalContext context, string objectClass)
        {
            this.context = context;
            this.objectClass = objectClass;
        }

        internal string DistinguishedName { get { return entry.Path.Substring(entry.Path.IndexOf('/', 7) + 1); } }

        protected object Get(string attribute)
        {
            if (changes.ContainsKey(attribute))
                return changes[attribute];
            return entry == null ? null : entry.Properties[attribute].Value;
        }

        protected void Set(string attribute, object value)
        {
            changes[attribute] = value;
        }

        public string Name { get { return (string)Get("cn"); } set { Set("cn", value); } }
        public string SamAccountName { get { return (string)Get("sAMAccountName"); } set { Set("sAMAccountName", value); } }
        public string DisplayName { get { return (string)Get("displayName"); } set { Set("displayName", value); } }

        public object GetUnderlyingObject()
        {
            return entry;
        }

        /// <summary>Adds the entry under the context's container, or writes the changed attributes.</summary>
        public void Save(PrincipalContext context)
        {
            bool creating = entry == null;
            DirectoryEntry target = entry;
            if (creating)
            {
                this.context = context;
                target = context.Entry(context.Container).Children.Add("CN=" + EscapeRdn(Name), objectClass);
                target.Properties["objectClass"].Value = objectClass;
            }
            BeforeCommit(target, creating);
            foreach (KeyValuePair<string, object> change in changes)
            {
                bool empty = change.Value == null || change.Value as string == string.Empty;
                // The name is the entry's RDN, fixed when it is added.
                if ((creating && empty) || (!creating && change.Key == "cn"))
                    continue;
                if (!empty)
                    target.Properties[change.Key].Value = change.Value;
                else if (target.Properties[change.Key].Count > 0)
                    target.Properties[change.Key].Clear();
            }
            target.CommitChanges();
            entry = target;
            changes.Clear();
        }

        internal virtual void BeforeCommit(DirectoryEntry target, bool creating) { }

        public void Delete()
        {
            entry.DeleteTree();
            entry = null;
        }

        /// <summary>Groups whose member attribute holds this principal.</summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            List<Principal> groups = new List<Principal>();
            foreach (DirectoryEntry group in context.Find("group", "(member=" + PrincipalContext.Escape(DistinguishedName) + ")"))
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
