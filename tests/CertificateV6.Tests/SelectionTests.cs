using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AAA_Result_Base;
using CertificateV6.Properties;
using ResultSupport;
using Xunit;

namespace CertificateV6.Tests
{
    [Collection("database")]
    public class SelectionTests : IDisposable
    {
        private readonly StandInServer server;
        private readonly string savedServerName = Settings.Default.ServerName;

        public SelectionTests(StandInServer server)
        {
            this.server = server;
            RSS_Settings.MeetNo = null;
            RSS_Settings.Version = 0;
        }

        public void Dispose()
        {
            Settings.Default.ServerName = savedServerName;
            Settings.Default.Save();
            server.Use();
        }

        private Action<Form> TypeServerName(string name) => input =>
        {
            Reflect.Get<TextBox>(input, "ServerNameText").Text = name;
            Reflect.Click(input, "OkButton");
        };

        [Fact]
        public void ServerNameInput_StoresTheTypedName()
        {
            Settings.Default.ServerName = "OLD";
            using (var input = new ServerNameInput())
            {
                input.Show();
                Assert.Equal("OLD", Reflect.Get<TextBox>(input, "ServerNameText").Text);
                TypeServerName("127.0.0.1")(input);
                Assert.Equal("127.0.0.1", Settings.Default.ServerName);
                Assert.False(input.Visible);
            }
        }

        [Fact]
        public void MeetSelect_AsksForTheServerOnFirstStartAndTakesADoubleClickedMeet()
        {
            Settings.Default.ServerName = "";
            using (var select = new MeetSelect())
            using (new Dialogs(TypeServerName(server.ServerName)))
            {
                select.Show();
                var list = Reflect.Get<DataGridView>(select, "MeetList");
                Assert.Equal("第1回 みなと市民水泳競技大会", list.Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);
                Reflect.Call(select, "MeetList_CellDoubleClick", list, new DataGridViewCellEventArgs(1, 0));
                Assert.Equal(1, RSS_Settings.MeetNo);
                Assert.Equal(6.1, RSS_Settings.Version);
                Assert.False(select.Visible);
            }
        }

        [Fact]
        public void MeetSelect_ReportsAnUnreachableServerAndNeedsARowToChoose()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string closed = "127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Settings.Default.ServerName = closed;
            using (var select = new MeetSelect())
            {
                using (var dialogs = new Dialogs("OK"))
                {
                    select.Show();
                    Assert.StartsWith("データの取得中にエラーが発生しました", dialogs.Messages.Single());
                    Reflect.Click(select, "SelectMeet");
                    Assert.Equal("行が選択されていません。", dialogs.Messages.Last());
                    Assert.Null(RSS_Settings.MeetNo);
                }

                // サーバー再選択 with the right name lists the meet, and 大会選択 takes it.
                using (new Dialogs(TypeServerName(server.ServerName))) Reflect.Click(select, "ReselectServer");
                Reflect.Click(select, "SelectMeet");
                Assert.Equal(1, RSS_Settings.MeetNo);
            }
        }

        [Fact]
        public void Start_OpensTheMainWindowOnTheMeetChosenInMeetSelect()
        {
            Settings.Default.ServerName = server.ServerName;
            string title = null;
            using (var closer = new Timer { Interval = 100 })
            using (new Dialogs((Action<Form>)(select => Reflect.Click(select, "SelectMeet"))))
            {
                closer.Tick += (sender, e) =>
                {
                    var main = Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.Visible);
                    if (main == null) return;
                    title = Reflect.Get<Label>(main, "大会名").Text;
                    main.Close();
                };
                closer.Start();
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            }
            Assert.Equal("第1回 みなと市民水泳競技大会", title);
            Assert.Equal(1, RSS_Settings.MeetNo);
        }
    }
}
