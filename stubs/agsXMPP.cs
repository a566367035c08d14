// Stand-in for the agsXMPP library: only its namespaces, which the address book names in
// using lines; nothing of it is called.
namespace agsXMPP
{
	public class Jid
	{
	}
}

namespace agsXMPP.protocol.iq.roster
{
	public class RosterItem
	{
	}
}

namespace agsXMPP.protocol.iq.vcard
{
	public class Vcard
	{
	}
}

namespace agsXMPP.protocol.client
{
	public class Message
	{
	}
}
