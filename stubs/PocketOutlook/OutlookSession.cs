// Stand-in for Microsoft.WindowsMobile.PocketOutlook's session and accounts (the phone's Outlook
// Mobile): the phone here has one e-mail account.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    /// <summary>A messaging account.</summary>
    public abstract class Account
    {
        private readonly string name;

        protected Account(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }

    public class EmailAccount : Account
    {
        internal EmailAccount(string name)
            : base(name)
        {
        }
    }

    public class EmailAccountCollection
    {
        private readonly List<EmailAccount> accounts = new List<EmailAccount>();

        internal EmailAccountCollection(params EmailAccount[] accounts)
        {
            this.accounts.AddRange(accounts);
        }

        public int Count
        {
            get { return accounts.Count; }
        }

        public EmailAccount this[int index]
        {
            get { return accounts[index]; }
        }
    }

    /// <summary>A session with the phone's mail store, which holds the one account.</summary>
    public class OutlookSession : IDisposable
    {
        private readonly EmailAccountCollection emailAccounts = new EmailAccountCollection(new EmailAccount("Outlook E-mail"));

        public EmailAccountCollection EmailAccounts
        {
            get { return emailAccounts; }
        }

        public void Dispose()
        {
        }
    }
}
