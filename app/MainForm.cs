/*
 * The main window: picks a site and a task, creates or opens a project database, runs a gatherer
 * on a BackgroundWorker, exports the gathered articles as local HTML, keeps the blog accounts and
 * publishes exported articles to the selected account over the MetaWeblog API.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BlogWriter.Core.Blog;
using BlogWriter.Plugin.BlogAPI.MetaWeblogAPI;
using FormDelegate;
using Maticsoft.DBUtility;

namespace BlogGather
{
    public class MainForm : Form
    {
        /// <summary>
        /// Keys offered in the site list and passed to the factory. The selected string is what
        /// SiteKey returns.
        /// </summary>
        public static readonly string[] SiteKeys = { "cnblog", "sina", "19lou", "baiduNew", "tianya", "qq", "aiweibo", "xwenhao", "zhihu",
            "douban", "hupu", "padd", "babytree", "ifengNew", "jianshu", "iteye", "lofter", "xici", "ithome", "juzi", "extra",
            "weiguan", "sinaWeiBo", "jctime", "chinaSj", "youdaoNote", "qiushibk", "test" };

        private ComboBox cbSite = new ComboBox();
        private TextBox tbTask = new TextBox();
        private TextBox tbProject = new TextBox();
        private TextBox tbAdsComment = new TextBox();
        private TextBox tbOneUrl = new TextBox();
        private Label lblTip = new Label();
        private DataGridView dgvLogins = new DataGridView();
        private TextBox tbLog = new TextBox();
        private ListBox lbRecords = new ListBox();
        private ExtendedWebBrowser ewb = new ExtendedWebBrowser();
        private BackgroundWorker bwGather = new BackgroundWorker();
        private DataGridView dgvAccounts = new DataGridView();
        private TextBox tbApiUrl = new TextBox();
        private TextBox tbUserName = new TextBox();
        private TextBox tbPassword = new TextBox();
        private ListBox lbCategories = new ListBox();
        private CheckedListBox clbArticles = new CheckedListBox();
        private ProgressBar pbPublish = new ProgressBar();
        private BackgroundWorker bwPublish = new BackgroundWorker();
        private BlogGatherFactory m_factory = new BlogGatherFactory();
        /// <summary>
        /// Connection string of the open project: "Data Source=" plus the .db path. Empty means no
        /// project is open yet, which StartGather, Export and Publish check before working.
        /// </summary>
        private string m_strConn = "";
        private JALVORIA.BLL.AU_LayerNode m_bllLayerNode = new JALVORIA.BLL.AU_LayerNode();
        /// <summary>
        /// Account rows live in the database named by DbHelperSQLite.connectionString, not in the
        /// project file.
        /// </summary>
        private JALVORIA.DAL.AU_AccountInfo m_dalAccount = new JALVORIA.DAL.AU_AccountInfo();

        public MainForm()
        {
            Text = "博客采集";
            ClientSize = new Size(900, 640);
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            TabPage tpGather = new TabPage("采集");
            TabPage tpPublish = new TabPage("发布");
            tabs.TabPages.Add(tpGather);
            tabs.TabPages.Add(tpPublish);
            Controls.Add(tabs);

            cbSite.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSite.Items.AddRange(SiteKeys);
            // Selecting index 0 gives SiteKey a value before the user picks a site.
            cbSite.SelectedIndex = 0;
            AddRow(tpGather, 10, "站点", cbSite, "任务", tbTask, Button("分析", AnalyseTask));
            lblTip.SetBounds(80, 40, 800, 20);
            tpGather.Controls.Add(lblTip);
            AddRow(tpGather, 65, "项目", tbProject, null, null, Button("新建", NewProject), Button("打开", OpenProject));
            AddRow(tpGather, 95, "广告评论", tbAdsComment, "单篇地址", tbOneUrl);
            dgvLogins.SetBounds(10, 125, 870, 95);
            dgvLogins.Columns.Add("key", "站点键");
            dgvLogins.Columns.Add("cookie", "Cookie");
            dgvLogins.Columns.Add("gtk", "g_tk");
            dgvLogins.Columns.Add("login", "登录ID");
            dgvLogins.Columns["cookie"].Width = 450;
            tpGather.Controls.Add(dgvLogins);
            // Stop only calls CancelAsync, which sets CancellationPending. The gatherer receives
            // bwGather and has to check that flag to stop.
            AddRow(tpGather, 228, null, null, null, null, Button("开始采集", (s, e) => StartGather(false)), Button("停止", (s, e) => bwGather.CancelAsync()),
                Button("采集单篇", (s, e) => StartGather(true)), Button("导出", Export));
            tbLog.Multiline = true;
            tbLog.ScrollBars = ScrollBars.Vertical;
            tbLog.SetBounds(10, 260, 540, 340);
            lbRecords.SetBounds(560, 260, 320, 250);
            ewb.SetBounds(560, 515, 320, 85);
            tpGather.Controls.AddRange(new Control[] { tbLog, lbRecords, ewb });
            bwGather.WorkerSupportsCancellation = true;
            bwGather.DoWork += GatherWork;
            // GatherWork catches exceptions inside its try block and logs them itself, so those
            // errors do not reach e.Error.
            bwGather.RunWorkerCompleted += (s, e) => AppendLog(e.Error != null ? "出错：" + e.Error.Message : "采集结束");

            dgvAccounts.SetBounds(10, 10, 870, 150);
            dgvAccounts.ReadOnly = true;
            dgvAccounts.AllowUserToAddRows = false;
            dgvAccounts.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvAccounts.SelectionChanged += AccountSelected;
            tpPublish.Controls.Add(dgvAccounts);
            tbPassword.UseSystemPasswordChar = true;
            AddRow(tpPublish, 170, "接口地址", tbApiUrl, "用户名", tbUserName);
            AddRow(tpPublish, 200, "密码", tbPassword, null, null, Button("添加", (s, e) => SaveAccount(true)),
                Button("修改", (s, e) => SaveAccount(false)), Button("删除", DeleteAccount), Button("博客信息", LoadBlogInfo));
            lbCategories.SetBounds(10, 235, 250, 330);
            clbArticles.SetBounds(270, 235, 610, 330);
            clbArticles.CheckOnClick = true;
            pbPublish.SetBounds(10, 575, 760, 23);
            tpPublish.Controls.AddRange(new Control[] { lbCategories, clbArticles, pbPublish, Button("发布", Publish) });
            // The publish button is the last control added, so the last index moves it to the
            // right of the progress bar.
            tpPublish.Controls[tpPublish.Controls.Count - 1].Location = new Point(780, 575);
            bwPublish.WorkerReportsProgress = true;
            bwPublish.WorkerSupportsCancellation = true;
            bwPublish.DoWork += PublishWork;
            // ProgressBar.Maximum keeps its default of 100, and setting a higher value throws,
            // hence the clamp.
            bwPublish.ProgressChanged += (s, e) => pbPublish.Value = Math.Min(100, e.ProgressPercentage);
            bwPublish.RunWorkerCompleted += (s, e) => AppendLog(e.Error != null ? "出错：" + e.Error.Message : "发布结束");
            // The account grid is filled when the form first loads.
            Load += (s, e) => LoadAccounts();
        }

        /// <summary>
        /// Creates an 80-pixel-wide button wired to the given handler.
        /// </summary>
        private static Button Button(string strText, EventHandler onClick)
        {
            Button btn = new Button { Text = strText, Width = 80 };
            btn.Click += onClick;
            return btn;
        }

        /// <summary>
        /// Lays out one row left to right. Each string becomes a 65-wide label that advances x by
        /// 70. Each control is sized 250 wide and advances x by 260. Nulls are skipped, and buttons
        /// follow 85 apart. For two labels, two controls and one button, x runs 10, 80, 340, 410,
        /// then 670 for the button.
        /// </summary>
        private static void AddRow(Control parent, int y, string strLabel1, Control c1, string strLabel2, Control c2, params Button[] buttons)
        {
            int x = 10;
            foreach (object item in new object[] { strLabel1, c1, strLabel2, c2 })
            {
                if (item is string)
                {
                    parent.Controls.Add(new Label { Text = (string)item, Location = new Point(x, y + 3), Width = 65 });
                    x += 70;
                }
                else if (item is Control)
                {
                    ((Control)item).SetBounds(x, y, 250, 23);
                    parent.Controls.Add((Control)item);
                    x += 260;
                }
            }
            foreach (Button btn in buttons)
            {
                btn.Location = new Point(x, y);
                parent.Controls.Add(btn);
                x += 85;
            }
        }

        private string SiteKey
        {
            get { return (string)cbSite.SelectedItem; }
        }

        private void AppendLog(string strLog)
        {
            // Workers call this from their own thread. BeginInvoke posts the append to the UI
            // thread without blocking the worker.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(AppendLog), strLog);
                return;
            }
            tbLog.AppendText(strLog + Environment.NewLine);
        }

        /// <summary>
        /// Runs on the UI thread with the current logins. Any error from the gatherer is shown in
        /// the tip label instead of the log.
        /// </summary>
        private void AnalyseTask(object sender, EventArgs e)
        {
            BlogGatherBase bg = m_factory.GetBlogGather(SiteKey);
            bg.SetCookieDic(GetLogins());
            try
            {
                lblTip.Text = bg.GetUrlTip(tbTask.Text) + "  " + bg.GetTip(": " + bg.GetTitle(tbTask.Text));
            }
            catch (Exception ex)
            {
                lblTip.Text = ex.Message;
            }
        }

        /// <summary>
        /// Creates the project database "name.db" anew from the shipped schema with the task in its first AU_LayerNode
        /// row and returns its connection string.
        /// </summary>
        public static string CreateProject(string strDbPath, string strTaskName)
        {
            // Any file already at this path is removed, so a project of the same name starts
            // empty. File.Delete does nothing when no file exists.
            File.Delete(strDbPath);
            string strConn = "Data Source=" + strDbPath;
            // The whole schema script, read from the application directory, runs as one command
            // against the new file.
            DbHelperSQLite.ExecuteSql(strConn, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
            JALVORIA.Model.AU_LayerNode model = new JALVORIA.Model.AU_LayerNode();
            // The root node gets ID 1, parent 0 and layer 1, and carries the task name.
            model.AU_LayerNodeID = 1;
            model.AU_ParentLayerNodeID = 0;
            model.AU_UrlLayer = 1;
            model.AU_TaskName = strTaskName;
            model.AU_LastUpdateDate = DateTime.Now;
            new JALVORIA.BLL.AU_LayerNode().Add(strConn, model);
            return strConn;
        }

        private void NewProject(object sender, EventArgs e)
        {
            if (tbProject.Text == "")
            {
                AppendLog("请输入项目名称");
                return;
            }
            // The name is resolved against the current directory, so "a" becomes the full path of
            // "a.db". The task box supplies the root task name.
            m_strConn = CreateProject(Path.GetFullPath(tbProject.Text + ".db"), tbTask.Text);
            // Substring(12) drops the 12 characters of "Data Source=", leaving the file path.
            AppendLog("新建项目：" + m_strConn.Substring(12));
            LoadArticles();
        }

        private void OpenProject(object sender, EventArgs e)
        {
            string strPath = Path.GetFullPath(tbProject.Text + ".db");
            // Opening checks only that the file exists, not its tables.
            if (!File.Exists(strPath))
            {
                AppendLog("项目不存在：" + strPath);
                return;
            }
            m_strConn = "Data Source=" + strPath;
            AppendLog("打开项目：" + strPath);
            LoadArticles();
        }

        private Dictionary<string, SiteLoginCookieInfo> GetLogins()
        {
            Dictionary<string, SiteLoginCookieInfo> dic = new Dictionary<string, SiteLoginCookieInfo>();
            foreach (DataGridViewRow row in dgvLogins.Rows)
            {
                // Skips the grid's empty new row and any row without a site key.
                if (row.IsNewRow || row.Cells[0].Value == null)
                {
                    continue;
                }
                SiteLoginCookieInfo info = new SiteLoginCookieInfo();
                info.strCookie = Convert.ToString(row.Cells[1].Value);
                // A blank or non-numeric g_tk leaves nGtk at 0, since TryParse writes 0 on
                // failure.
                int.TryParse(Convert.ToString(row.Cells[2].Value), out info.nGtk);
                info.strLoginID = Convert.ToString(row.Cells[3].Value);
                // A repeated site key overwrites the earlier entry, so the last row wins.
                dic[row.Cells[0].Value.ToString()] = info;
            }
            return dic;
        }

        private void StartGather(bool bOneUrl)
        {
            // Refuses to start with no project open or while a run is still going; RunWorkerAsync
            // throws on a busy worker.
            if (m_strConn == "" || bwGather.IsBusy)
            {
                AppendLog(m_strConn == "" ? "请先新建或打开项目" : "采集正在进行");
                return;
            }
            // Site key and logins are read here on the UI thread. A null URL selects a full
            // gather, and a URL selects a single article.
            bwGather.RunWorkerAsync(new object[] { SiteKey, bOneUrl ? tbOneUrl.Text : null, GetLogins() });
        }

        private void GatherWork(object sender, DoWorkEventArgs e)
        {
            object[] args = (object[])e.Argument;
            try
            {
                TaskDelegate log = new TaskDelegate(OnLog);
                TaskDelegate report = new TaskDelegate(OnReport);
                // The gatherer receives the project connection, both delegates, the ad comment
                // text and the worker itself.
                BlogGatherBase bg = m_factory.GetBlogGatherEx(m_strConn, (string)args[0], tbOneUrl.Text, log, report, bwGather, tbAdsComment.Text);
                bg.SetWebBrowser(ewb);
                bg.SetCookieDic((Dictionary<string, SiteLoginCookieInfo>)args[2]);
                if (args[1] != null)
                {
                    // The single URL reaches GatherOneBlog through e.Result.
                    e.Result = args[1];
                    bg.GatherOneBlog(e);
                }
                else
                {
                    bg.GatherBlog(e);
                }
            }
            catch (Exception ex)
            {
                AppendLog("出错：" + ex.Message);
            }
        }

        private void OnLog(DelegatePara dp)
        {
            // A flag value of 1 adds a fixed notice before any log text the gatherer sent.
            if (dp.nIsAdsComment == 1)
            {
                AppendLog("非VIP用户只采集第一页列表。");
            }
            if (!string.IsNullOrEmpty(dp.strLog))
            {
                AppendLog(dp.strLog);
            }
        }

        private void OnReport(DelegatePara dp)
        {
            // Always marshalled with BeginInvoke, because reports can arrive from a worker thread.
            BeginInvoke(new Action(() => lbRecords.Items.Add(dp.strTitle + " [" + dp.strCate + "]")));
        }

        private DataTable GetGatheredArticles()
        {
            // Only rows with AU_IsVisit set to 1 count as gathered articles. Export and the
            // publish list both read this set.
            return m_bllLayerNode.GetList(m_strConn, " AU_IsVisit=1").Tables[0];
        }

        private void Export(object sender, EventArgs e)
        {
            if (m_strConn == "")
            {
                AppendLog("请先新建或打开项目");
                return;
            }
            // This gatherer runs on the UI thread, and is given bwGather and a fresh
            // DoWorkEventArgs for each picture download.
            BlogGatherBase bg = m_factory.GetBlogGatherEx(m_strConn, SiteKey, "", new TaskDelegate(OnLog), new TaskDelegate(OnReport), bwGather, tbAdsComment.Text);
            // Groups titles by the category in AU_ReserveNStr1. For example, rows A and B in "x"
            // and C in "y" give {"x": [A, B], "y": [C]}.
            Dictionary<string, List<string>> dicCate2Arcitle = new Dictionary<string, List<string>>();
            foreach (DataRow row in GetGatheredArticles().Rows)
            {
                string strCate = row["AU_ReserveNStr1"].ToString();
                bg.DownloadPic(row["AU_UrlAddress"].ToString(), row["AU_UrlContent"].ToString(), row["AU_UrlTitle"].ToString(),
                    new DoWorkEventArgs(null), bwGather, strCate);
                if (!dicCate2Arcitle.ContainsKey(strCate))
                {
                    dicCate2Arcitle[strCate] = new List<string>();
                }
                dicCate2Arcitle[strCate].Add(row["AU_UrlTitle"].ToString());
            }
            bg.SetUpStaticWebSite(dicCate2Arcitle);
            // Drops "Data Source=" and the trailing ".db". For "Data Source=C:\p\a.db", which has
            // 21 characters, this is Substring(12, 6), i.e. "C:\p\a".
            AppendLog("导出完成：" + m_strConn.Substring(12, m_strConn.Length - 15));
            LoadArticles();
        }

        private void LoadArticles()
        {
            clbArticles.Items.Clear();
            foreach (DataRow row in GetGatheredArticles().Rows)
            {
                clbArticles.Items.Add(new ArticleItem(row));
            }
        }

        /// <summary>
        /// Checked-list entry holding a title and category. ToString gives the displayed text in
        /// the same "title [category]" form as the gather record list.
        /// </summary>
        private class ArticleItem
        {
            public string strTitle, strCate;

            public ArticleItem(DataRow row)
            {
                strTitle = row["AU_UrlTitle"].ToString();
                strCate = row["AU_ReserveNStr1"].ToString();
            }

            public override string ToString()
            {
                return strTitle + " [" + strCate + "]";
            }
        }

        private void LoadAccounts()
        {
            // SelectedAccount reads the first column of this list as the account ID.
            dgvAccounts.DataSource = m_dalAccount.GetSimpleList(DbHelperSQLite.connectionString, "").Tables[0];
        }

        private JALVORIA.Model.AU_AccountInfo SelectedAccount()
        {
            if (dgvAccounts.CurrentRow == null)
            {
                return null;
            }
            // The model is reloaded from the account database rather than built from the grid
            // cells.
            return m_dalAccount.GetModel(DbHelperSQLite.connectionString, Convert.ToInt32(dgvAccounts.CurrentRow.Cells[0].Value));
        }

        private void AccountSelected(object sender, EventArgs e)
        {
            JALVORIA.Model.AU_AccountInfo model = SelectedAccount();
            if (model != null)
            {
                tbApiUrl.Text = model.AU_BlogApiUrl;
                tbUserName.Text = model.AU_UserName;
                tbPassword.Text = model.AU_Password;
            }
        }

        private void SaveAccount(bool bNew)
        {
            // A new account gets a fresh model. An edit changes the reloaded one, so fields not on
            // the form, such as blog URL and name, are kept.
            JALVORIA.Model.AU_AccountInfo model = bNew ? new JALVORIA.Model.AU_AccountInfo() : SelectedAccount();
            if (model == null)
            {
                return;
            }
            model.AU_BlogApiUrl = tbApiUrl.Text;
            model.AU_UserName = tbUserName.Text;
            model.AU_Password = tbPassword.Text;
            if (bNew)
            {
                // The new ID is taken from the account table just before the insert.
                model.AU_AccountInfoID = m_dalAccount.GetMaxId(DbHelperSQLite.connectionString);
                m_dalAccount.Add(DbHelperSQLite.connectionString, model);
            }
            else
            {
                m_dalAccount.Update(DbHelperSQLite.connectionString, model);
            }
            LoadAccounts();
        }

        private void DeleteAccount(object sender, EventArgs e)
        {
            JALVORIA.Model.AU_AccountInfo model = SelectedAccount();
            if (model != null)
            {
                m_dalAccount.Delete(DbHelperSQLite.connectionString, model.AU_AccountInfoID);
                LoadAccounts();
            }
        }

        private ServiceClient GetClient(JALVORIA.Model.AU_AccountInfo model)
        {
            ServiceClient client = ServiceClient.Get();
            // Each call points the client at the MetaWeblog API on this account's endpoint.
            client.BlogApi = new MetaWeblog();
            client.Url = model.AU_BlogApiUrl;
            return client;
        }

        private void LoadBlogInfo(object sender, EventArgs e)
        {
            JALVORIA.Model.AU_AccountInfo model = SelectedAccount();
            if (model == null)
            {
                return;
            }
            ServiceClient client = GetClient(model);
            // The empty first argument is the app key. The returned blog's URL and name are saved
            // back to the account row.
            BlogInfo info = client.getUsersBlogs("", model.AU_UserName, model.AU_Password);
            model.AU_BlogUrl = info.url;
            model.AU_BlogName = info.blogName;
            m_dalAccount.Update(DbHelperSQLite.connectionString, model);
            lbCategories.Items.Clear();
            foreach (CategoryInfo cate in client.getCategories(info.blogid, model.AU_UserName, model.AU_Password))
            {
                // Categories without a title are skipped.
                if (cate.title != null)
                {
                    lbCategories.Items.Add(cate.title);
                }
            }
            AppendLog("博客：" + info.blogName + " " + info.url);
            LoadAccounts();
        }

        private void Publish(object sender, EventArgs e)
        {
            JALVORIA.Model.AU_AccountInfo model = SelectedAccount();
            if (model == null || m_strConn == "" || bwPublish.IsBusy)
            {
                return;
            }
            List<ArticleItem> lstItems = new List<ArticleItem>();
            // The checked items are copied on the UI thread, so the worker gets a fixed list.
            foreach (ArticleItem item in clbArticles.CheckedItems)
            {
                lstItems.Add(item);
            }
            // PublishWork uses this gatherer to find each article's saved HTML folder.
            BlogGatherBase bg = m_factory.GetBlogGatherEx(m_strConn, SiteKey, "", new TaskDelegate(OnLog), new TaskDelegate(OnReport), bwPublish, "");
            bwPublish.RunWorkerAsync(new object[] { model, lstItems, bg });
        }

        private void PublishWork(object sender, DoWorkEventArgs e)
        {
            object[] args = (object[])e.Argument;
            JALVORIA.Model.AU_AccountInfo model = (JALVORIA.Model.AU_AccountInfo)args[0];
            ServiceClient client = GetClient(model);
            // The blog ID is fetched once and reused for every post.
            string strBlogId = client.getUsersBlogs("", model.AU_UserName, model.AU_Password).blogid;
            foreach (ArticleItem item in (List<ArticleItem>)args[1])
            {
                // The folder is looked up from the article's title and category.
                string strDir = ((BlogGatherBase)args[2]).GetHtmlSavedPathBlogUserTitle(item.strTitle, item.strCate);
                Post post = new Post();
                post.title = item.strTitle;
                post.categories = new string[] { item.strCate };
                post.dateCreated = DateTime.Now;
                // The post body is the _0_total.html file in that folder, so an article has to be
                // exported before it can be published. A missing file throws, ends the run and is
                // logged by RunWorkerCompleted.
                post.description = File.ReadAllText(Path.Combine(strDir, "_0_total.html"));
                // The folder, the worker and the event args are passed to NewPost along with the
                // post.
                string strResult = client.NewPost("", strBlogId, model.AU_UserName, model.AU_Password, post, true, strDir, bwPublish, e);
                AppendLog(item.strTitle + " -> " + strResult);
            }
        }
    }
}
