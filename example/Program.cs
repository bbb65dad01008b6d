// Host example: does Outlook's part for the add-in and no more.
// usage: HostExample <profile data file> wizard|mergeselected|debug [entry IDs of the selected items...]
using System;
using System.Linq;
using System.Windows.Forms;
using DuplicateRemover;
using Redemption;

static class Program
{
	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: HostExample <profile.xml> wizard|mergeselected|debug [entryID...]");
			return 2;
		}
		Application.EnableVisualStyles();
		RDOSession session = new RDOSession();
		session.Logon(args[0]);

		AddIn addIn = new AddIn();
		addIn.OnConnection(session);
		addIn.LastWindowClosed += (s, e) => Application.ExitThread();
		int rc = 1;
		if (addIn.Exec(args[1], args.Skip(2).ToArray()))
		{
			Application.Run();
			rc = 0;
		}
		addIn.OnDisconnection();
		session.Logoff();
		return rc;
	}
}
