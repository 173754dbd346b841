// Stand-in for System.DirectoryServices.AccountManagement (see Principal.cs): users and groups.
using System.Collections.Generic;
using Novell.Directory.Ldap;

namespace System.DirectoryServices.AccountManagement
{
    public class UserPrincipal : Principal
    {
        private const int NormalAccount = 512, AccountDisable = 2;

        public UserPrincipal(PrincipalContext context) : base(context, "user") { }

        internal UserPrincipal(PrincipalContext context, LdapEntry entry) : base(context, "user")
        {
            this.entry = entry;
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            // Only SamAccountName, UserPrincipalName and Name search a single attribute; every
            // other type, and the untyped overload's -1, searches sAMAccountName,
            // userPrincipalName and cn, whereas the library matches DistinguishedName, Sid and
            // Guid values by their own kind.
            LdapEntry entry = context.FindOne("user", identityType, identityValue);
            return entry == null ? null : new UserPrincipal(context, entry);
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return FindByIdentity(context, (IdentityType)(-1), identityValue);
        }

        public string GivenName { get { return Get("givenName"); } set { Set("givenName", value); } }
        public string Surname { get { return Get("sn"); } set { Set("sn", value); } }
        public string EmailAddress { get { return Get("mail"); } set { Set("mail", value); } }
        public string UserPrincipalName { get { return Get("userPrincipalName"); } set { Set("userPrincipalName", value); } }

        /// <summary>Null until set or saved; an account saved without it is created disabled.</summary>
        public bool? Enabled
        {
            get
            {
                string control = Get("userAccountControl");
                return control == null ? (bool?)null : (int.Parse(control) & AccountDisable) == 0;
            }
            set { Set("userAccountControl", (value == true ? NormalAccount : NormalAccount | AccountDisable).ToString()); }
        }

        internal override void BeforeCommit(bool creating, List<LdapModification> mods)
        {
            if (creating && Get("userAccountControl") == null)
                Enabled = false;
        }

        /// <summary>Sets the password, at once for a saved account, on the first Save for a new one.</summary>
        public void SetPassword(string newPassword)
        {
            if (entry == null)
                Set("userPassword", newPassword);
            else
                context.Connection().Modify(entry.DN, new LdapModification(LdapModification.REPLACE, new LdapAttribute("userPassword", newPassword)));
        }

        /// <summary>Binds as the user with the old password, which fails when it is wrong, then sets the new one.</summary>
        public void ChangePassword(string oldPassword, string newPassword)
        {
            context.VerifyPassword(DistinguishedName, oldPassword);
            SetPassword(newPassword);
        }

        /// <summary>The stand-in directory keeps no lockout state, so no account is ever locked out.</summary>
        public void UnlockAccount() { }
    }

    public class GroupPrincipal : Principal
    {
        private readonly PrincipalCollection members = new PrincipalCollection();

        internal GroupPrincipal(PrincipalContext context, LdapEntry entry) : base(context, "group")
        {
            this.entry = entry;
            members.group = this;
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            LdapEntry entry = context.FindOne("group", identityType, identityValue);
            return entry == null ? null : new GroupPrincipal(context, entry);
        }

        public PrincipalCollection Members { get { return members; } }

        internal override void BeforeCommit(bool creating, List<LdapModification> mods)
        {
            foreach (string dn in members.added)
                mods.Add(new LdapModification(LdapModification.ADD, new LdapAttribute("member", dn)));
            foreach (string dn in members.removed)
                mods.Add(new LdapModification(LdapModification.DELETE, new LdapAttribute("member", dn)));
            members.added.Clear();
            members.removed.Clear();
        }

        internal bool HasMember(string dn)
        {
            LdapAttribute member = entry.getAttribute("member");
            if (member != null)
                foreach (string value in member.StringValueArray)
                    if (string.Equals(value, dn, StringComparison.OrdinalIgnoreCase))
                        return true;
            return false;
        }
    }

    /// <summary>A group's members, changed by the group's next Save.</summary>
    public class PrincipalCollection
    {
        internal GroupPrincipal group;
        internal readonly List<string> added = new List<string>(), removed = new List<string>();

        private static string UserDn(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            UserPrincipal user = UserPrincipal.FindByIdentity(context, identityType, identityValue);
            // Only users are looked up and no match throws InvalidOperationException; the library
            // also accepts groups as members and throws NoMatchingPrincipalException.
            if (user == null)
                throw new InvalidOperationException("No principal matches " + identityValue);
            return user.DistinguishedName;
        }

        public void Add(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string dn = UserDn(context, identityType, identityValue);
            if (group.HasMember(dn) || added.Contains(dn))
                throw new PrincipalExistsException("The principal already occurs in the collection.");
            added.Add(dn);
        }

        public bool Remove(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string dn = UserDn(context, identityType, identityValue);
            if (!group.HasMember(dn))
                return false;
            removed.Add(dn);
            return true;
        }
    }
}
