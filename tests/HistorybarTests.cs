using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;
using callaLio;
using Xunit;

namespace fub.Tests
{
	public class HistorybarTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "fub-history-" + Path.GetRandomFileName());
		/// <summary>
		/// Kept so Dispose can restore it; if it was unset, restoring null removes the variable
		/// again.
		/// </summary>
		readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		readonly Form form = new Form();

		public HistorybarTests()
		{
			// IE's history store (stubs/native/urlhistory.c) lives under XDG_DATA_HOME: here a folder of the test's own.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
		}

		public void Dispose()
		{
			form.Dispose();
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
			// The history folder exists only if something wrote to it.
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}

		[Fact]
		public void Pages_the_browser_showed_are_listed_newest_first_and_deleted_from_the_history()
		{
			// The bar lists http addresses only, so the page comes from a server on this machine.
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			string url = "http://localhost:" + ((IPEndPoint)server.LocalEndpoint).Port + "/visited.html";
			// Serves a single request: it reads the headers up to the blank line, then sends an
			// HTTP/1.0 reply whose body ends when the connection closes.
			ThreadPool.QueueUserWorkItem(delegate {
				using (TcpClient client = server.AcceptTcpClient())
				using (NetworkStream s = client.GetStream()) {
					StreamReader r = new StreamReader(s);
					while (r.ReadLine() != "") { }
					byte[] page = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/html\r\n\r\n<html><head><title>Visited page</title></head></html>");
					s.Write(page, 0, page.Length);
				}
			});
			AxWebBrowser wb = new AxWebBrowser();
			form.Controls.Add(wb);
			form.Show();
			bool done = false;
			wb.DocumentComplete += delegate { done = true; };
			object none = null;
			wb.Navigate(url, ref none, ref none, ref none, ref none);
			// As in the browser tests, waits at most 5 s while pumping messages.
			for (int i = 0; i < 500 && !done; i++) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
			server.Stop();

			HistoryBar bar = new HistoryBar();
			form.Controls.Add(bar);
			// The menu handlers are private and are called with a null sender.
			Reflect.Call(bar, "mnRefresh_Click", null, EventArgs.Empty);
			ListViewItem item = bar.listView.Items.Cast<ListViewItem>().Single();
			Assert.Equal(new[] { "Visited page", url }, new[] { item.Text, item.SubItems[1].Text });
			item.Selected = true;
			Reflect.Call(bar, "cmnDelete_Click", null, EventArgs.Empty);
			Reflect.Call(bar, "mnRefresh_Click", null, EventArgs.Empty);
			Assert.Empty(bar.listView.Items);

			// The newest visit comes first, also when the low half of its time is 2^31 or more.
			long high = DateTime.UtcNow.ToFileTimeUtc() & ~0xFFFFFFFFL;
			File.WriteAllText(Path.Combine(dir, "libwinapi", "urlhistory"),
				(high | 0x7FFFFFF0L) + "\t2\thttp://localhost/earlier\tearlier\n" + (high | 0x80000010L) + "\t2\thttp://localhost/later\tlater\n");
			Reflect.Call(bar, "mnRefresh_Click", null, EventArgs.Empty);
			Assert.Equal(new[] { "later", "earlier" }, bar.listView.Items.Cast<ListViewItem>().Select(i => i.Text));
		}
	}
}
