// Stand-ins for the phone's own libraries Microsoft.WindowsMobile.PocketOutlook (text messages) and
// Microsoft.WindowsMobile.Telephony (calls). The phone is a device that isn't here: each writes
// what it was asked to do as one line on standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Recipient
    {
        public Recipient(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }
    }

    public class SmsMessage
    {
        public string Body { get; set; }

        public List<Recipient> To { get; } = new List<Recipient>();

        public bool RequestDeliveryReport { get; set; }

        public void Send()
        {
            Console.Error.WriteLine("SMS to " + string.Join(", ", To.Select(r => r.Name + " <" + r.Address + ">"))
                + (RequestDeliveryReport ? " (delivery report)" : "") + ": " + Body);
        }
    }
}

namespace Microsoft.WindowsMobile.Telephony
{
    public class Phone
    {
        public void Talk(string number)
        {
            Console.Error.WriteLine("Dial " + number);
        }
    }
}
