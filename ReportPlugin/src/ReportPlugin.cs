/*
 * Loads FastReport templates (.frx files) from the report folder under the main path and exposes
 * each one as an indexed sub-task of the plugin host. The host must call SetMainPath, then
 * InitializePlugin, and also SetParams before DoTask. GetInfo and DoTask both pick a template by
 * that index and load it through ReadFRXToString, which turns ODBC connections into XML
 * connections. GetInfo uses GetPreparedOdbcSql to turn each table's query into literal SQL and
 * returns an XML summary of datasets and referenced parameters. DoTask points each connection at
 * an XML file named after it and opens a preview window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using CPluginProxy;
using FastReport;
using System.IO;
using System.Windows.Forms;
using FastReport.Data;
using Environment=System.Environment;
using System.Text.RegularExpressions;
using EnvironmentSettings=FastReport.EnvironmentSettings;

namespace ReportPlugin
{
    /// <summary>
    /// Keeps one SubPlugin per non-empty template. _reports stays null until InitializePlugin runs,
    /// so GetInfo, DoTask and SubPluginList depend on that call having been made.
    /// </summary>
    public class ReportPlugin:IStelsPlugin //Реализуем интерфейс IStelsPlugin
    {
        private string _path;
        private List<PluginParametr> _parametres;
        private List<SubPlugin> _reports;

        #region Свойства

        public string Name
        {
            get { return "Генератор отчетов"; }
        }

        public string UnicName
        {
            get { return "ReportPlugin"; }
        }

        public string Comment
        {
            get { return "Данный плагин предназначен для генерации отчетов"; }
        }

        #endregion

        public bool Start()
        {
            return true;
        }

        public bool Stop()
        {
            return true;
        }


        public void SetMainPath(string path)
        {
            // Appends a backslash only when it is missing, because later paths are built by plain
            // concatenation. For example, "C:\Stels" and "C:\Stels\" both become "C:\Stels\".
            _path = path.EndsWith("\\") ? path : path + "\\";
        }

        /// <summary>
        /// Данный метод предназначен для запуска плагина. Возможно он уже внутренний вариант конструктора
        /// </summary>
        public void InitializePlugin()
        {
            State = PluginState.Starting;
            // The list is rebuilt from scratch on each call, so a template's index is its position
            // in this scan.
            _reports = new List<SubPlugin>();
            var di = new DirectoryInfo(_path + StelsResourses.MainFolders.StelsReport);
            foreach (var fileinfo in di.GetFiles("*.frx"))
            {
                // An exception while handling one file skips only that file, and the scan
                // continues with the next one.
                try
                {
                    // Empty files are skipped before they take an index, so the indices stay
                    // contiguous.
                    if (fileinfo.Length == 0)
                    {
                        continue;
                    }
                    // _reports.Count before the Add equals the new entry's list position, which is
                    // the idTask that GetInfo and DoTask use to index _reports.
                    _reports.Add(new SubPlugin(Path.GetFileNameWithoutExtension(fileinfo.FullName), _reports.Count,
                                               fileinfo.FullName));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Данный метод предназначен для завершения работы плагина. По сути аналог деструктора
        /// </summary>
        public void ReleasePlugin()
        {
        }

        #region Task

        public string GetPreparedOdbcSql(string sql, CommandParameterCollection sqlParameters, ref ArrayList reportParameters)
        {
            // Each '?' is a placeholder candidate. For example, "WHERE a = ? AND b = '?'" splits
            // into ["WHERE a = ", " AND b = '", "'"], and a decision is made after every segment
            // except the last.
            string[] sqlSplitParameters = sql.Split(new[] { '?' });
            var sbPreparedSql = new StringBuilder();
            int counter = 0;
            for (int i = 0; i < sqlSplitParameters.Length; i++)
            {
                sbPreparedSql.Append(sqlSplitParameters[i]);
                if (i == sqlSplitParameters.Length - 1)
                {
                    continue;
                }

                // An odd count of single quotes in all segments so far means this '?' sits inside
                // a string literal, so it is kept. In the example above, the count after segment 1
                // is 1, so the result becomes "WHERE a = <p0> AND b = '?'". A '?' is also kept
                // once there are no parameters left to substitute.
                if (
                    string.Concat(sqlSplitParameters.Take(i + 1)).Count(
                        c => c == '\'')%
                    2 != 0 || counter >= sqlParameters.Count)
                {
                    // Filter, add as is
                    sbPreparedSql.Append("?");
                    continue;
                }



                // counter advances only when a parameter is actually substituted, so parameters
                // are matched to real placeholders in order.
                var curParameter = sqlParameters[counter];
                string curParameterExpression = curParameter.Expression;
                // Некоторые параметры в системе имеют специальную запись - [Параметр], с которыми odbc не хочет работать
                // Подменяем в них скобки на проценты

                String pattern = @"\[(.*?)\]";
                // Each [Name] in the expression becomes %Name%, and each distinct Name is
                // collected into reportParameters. For example, "[DateFrom]" becomes "%DateFrom%"
                // and adds "DateFrom".
                var matches = Regex.Matches(curParameterExpression, pattern);
                var iReplaceCount = 0;
                foreach (Match match in matches)
                {
                    if (reportParameters.IndexOf(match.Groups[1].Value) == -1) reportParameters.Add(match.Groups[1].Value);
                    var findStr = string.Format("[{0}]", match.Groups[1].Value);
                    var replaceStr = string.Format("%{0}%", match.Groups[1].Value);
                    curParameterExpression = curParameterExpression.Replace(findStr, replaceStr);
                    iReplaceCount++;
                }
                // The parameter's integer DataType is read as an OdbcType to decide how the value
                // is written into the SQL text.
                switch ((OdbcType)curParameter.DataType)
                {
                    case OdbcType.Bit:
                        {
                            // A plain literal such as "true" is written as "1". Text that
                            // Convert.ToBoolean cannot parse throws FormatException to the caller.
                            // An expression that held bracket names is written unchanged.
                            if (iReplaceCount == 0)
                                sbPreparedSql.Append(Convert.ToBoolean(curParameterExpression) ? "1" : "0");
                            else
                                sbPreparedSql.Append(curParameterExpression);
                        }
                        break;
                    case OdbcType.Char:
                    case OdbcType.DateTime:
                    case OdbcType.NChar:
                    case OdbcType.NText:
                    case OdbcType.NVarChar:
                    case OdbcType.Text:
                    case OdbcType.Timestamp:
                    case OdbcType.VarChar:
                        {
                            // Text and date types are wrapped in single quotes. For example,
                            // "%DateFrom%" is written as '%DateFrom%'.
                            sbPreparedSql.AppendFormat("'{0}'", curParameterExpression);
                        }
                        break;
                    default:
                        {
                            sbPreparedSql.Append(curParameterExpression);
                        }
                        break;
                }

                counter++;
            }
            // Parameters left over after all placeholders are still scanned for bracket names, so
            // their names reach reportParameters. Their rewritten expressions are discarded.
            for (; counter < sqlParameters.Count; counter++)
            {
                var curParameter = sqlParameters[counter];
                string curParameterExpression = curParameter.Expression;
                // Некоторые параметры в системе имеют специальную запись - [Параметр], с которыми odbc не хочет работать
                // Подменяем в них скобки на проценты

                String pattern = @"\[(.*?)\]";
                var matches = Regex.Matches(curParameterExpression, pattern);
                var iReplaceCount = 0;
                foreach (Match match in matches)
                {
                    if (reportParameters.IndexOf(match.Groups[1].Value) == -1) reportParameters.Add(match.Groups[1].Value);
                    var findStr = string.Format("[{0}]", match.Groups[1].Value);
                    var replaceStr = string.Format("%{0}%", match.Groups[1].Value);
                    curParameterExpression = curParameterExpression.Replace(findStr, replaceStr);
                    iReplaceCount++;
                }
            }
            return sbPreparedSql.ToString();
        }

        public string GetInfo(int idTask)
        {
            // Returns an empty string when SetMainPath was not called or idTask is outside the
            // template list.
            if (string.IsNullOrEmpty(_path)) return "";
            if (idTask < 0 || idTask >= _reports.Count) return "";
            var report = new Report(); //Создаем класс FR 
            var sReportXML = ReadFRXToString(_reports[idTask].Info);
            report.LoadFromString(sReportXML); //Загружаем шаблон из строки
            string sDataSetInfo = "";
            ArrayList reportParameters = new ArrayList();
            foreach (DataConnectionBase dcurrent in report.Dictionary.Connections) //Устанавливаем источники данных
            {
                string sDataSourceInfo = "";
                // The foreach casts every table to TableDataSource, so a table of any other kind
                // throws InvalidCastException.
                foreach (TableDataSource s in dcurrent.Tables)
                {
                    // reportParameters is shared across all tables, so a parameter named in
                    // several queries is listed only once.
                    string sSql = GetPreparedOdbcSql(s.SelectCommand, s.Parameters, ref reportParameters);

                    sDataSourceInfo += "\t<TableDataSource Name=\"";

                    sDataSourceInfo += s.Name;
                    sDataSourceInfo += "\" SelectCommand=\"";
                    sDataSourceInfo += System.Security.SecurityElement.Escape(sSql);
                    sDataSourceInfo += "\"></TableDataSource>\r\n";
                }
                sDataSetInfo += "\t<DataSet Name=\"";
                sDataSetInfo += dcurrent.Name;
                sDataSetInfo += "\">\r\n";
                sDataSetInfo += sDataSourceInfo;
                sDataSetInfo += "\t</DataSet>\r\n";

            }

            string sParametersInfo = "";
            // Only names found in brackets in the query parameters are reported, and names that
            // the report does not define are skipped.
            foreach (string reportParameterName in reportParameters)
            {
                var reportParameter = report.GetParameter(reportParameterName);
                if (reportParameter == null) continue;
                sParametersInfo += "\t<Parameter Name=\"";
                sParametersInfo += reportParameterName;
                sParametersInfo += "\" DataType=\"";

                sParametersInfo += reportParameter.DataType.ToString();
                sParametersInfo += "\" Expression=\"";
                sParametersInfo += System.Security.SecurityElement.Escape(reportParameter.Expression);
                sParametersInfo += "\" Description=\"";
                sParametersInfo += System.Security.SecurityElement.Escape(reportParameter.Description);
                sParametersInfo += "\">\r\n";

                sParametersInfo += "\t</Parameter>\r\n";
            }

            // The result has the form <root>, then the DataSet elements containing their
            // TableDataSource elements, then the Parameter elements, then </root>.
            string sInfo = "<root>\r\n";
            sInfo += sDataSetInfo;
            sInfo += sParametersInfo;
            sInfo += "</root>";
            report.Dispose();
            return sInfo;
        }


        public string ReadFRXToString(string strFileName)
        {
            // Reads the whole template and swaps the ODBC connection tags for XML connection tags,
            // so FastReport loads it without an ODBC source and the data comes from XML files
            // instead.
            StreamReader sr = new StreamReader(strFileName);
            string sFile = sr.ReadToEnd();
            sr.Close();

            //Подменяем Odbc на XML
            sFile = sFile.Replace("<OdbcDataConnection", "<XmlDataConnection");
            sFile = sFile.Replace("</OdbcDataConnection>", "</XmlDataConnection>");
            return sFile;
        }

        /// <summary>
        /// Данный метод производит запуск задачи. Он отображает форму FastReport.
        /// </summary>
        /// <param name="idTask"></param>
        /// <returns></returns>
        public int DoTask(int idTask)
        {
            if (string.IsNullOrEmpty(_path)) return -1;
            if (idTask < 0 || idTask >= _reports.Count) return -1;
            var report = new Report(); //Создаем класс FR 
            var sReportXML = ReadFRXToString(_reports[idTask].Info);
            report.LoadFromString(sReportXML); //Загружаем шаблон из строки


            foreach (DataConnectionBase dcurrent in report.Dictionary.Connections) //Устанавливаем источники данных
            {
                // For example, with a main path of "C:\Stels\" and a connection named "Sales", the
                // XmlFile part becomes "C:\Stels\<StelsReport folder>\Sales.xml".
                string sDataSource = "XsdFile=;XmlFile=";
                sDataSource += _path;
                sDataSource += StelsResourses.MainFolders.StelsReport;
                sDataSource += "\\";
                sDataSource += dcurrent.Name;
                sDataSource += ".xml";
                dcurrent.ConnectionString = sDataSource;
            }

            // SetParams must have been called first, because a null _parametres makes this loop
            // throw NullReferenceException.
            foreach (PluginParametr param in _parametres) //Добавляем в отчет параметры.
            {
                report.SetParameterValue(param.Name, param.Value);
            }

            var preferences = new EnvironmentSettings(); //Окно FR.
            preferences.PreviewSettings.Buttons = PreviewButtons.Print | PreviewButtons.Save | PreviewButtons.Email |
                                                  PreviewButtons.Find | PreviewButtons.Zoom |
                                                  PreviewButtons.PageSetup | PreviewButtons.Close;
            preferences.ReportSettings.ShowProgress = false;
            preferences.PreviewSettings.ShowInTaskbar = true;
            preferences.PreviewSettings.Text = _reports[idTask].Text;
            report.SetParent(null);
            var hwnd = new WindowWrapper(new IntPtr()); //Создаем родительское окно десктоп
            // The preview is shown non-modally, so control returns here while the window stays
            // open, and its form can then be found and maximized.
            report.Show(false, hwnd); //Показываем отчет.
            var fd = report.Preview.FindForm();
            fd.WindowState |= FormWindowState.Maximized;


            return 0;
        }

        #endregion

        /// <summary>
        /// Shows an empty form modally and blocks until the user closes it. It always returns 0.
        /// </summary>
        public int ShowSettings()
        {
            Form settingsForm = new Form();
            settingsForm.ShowDialog();
            settingsForm.Dispose();
            return 0;
        }

        #region Реализованные свойства интерфейса

        public event CallBackDelegate CallBack;
        public event ExtendQueryDelegate ExtendQuery;

        /// <summary>
        /// Set only by InitializePlugin, to Starting.
        /// </summary>
        public PluginState State
        {
            get;
            private set;
        }

        public PluginFlags Flags
        {
            get { return PluginFlags.HasInfo; }
        }

        public int PluginClass
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns the live list itself, which is null before InitializePlugin has run.
        /// </summary>
        public List<SubPlugin> SubPluginList
        {
            get { return _reports; }
        }

        #endregion

        /// <summary>
        /// Данный метод устанавливает параметры отчетов. Они определяются в задачах и передаются FastReport при формировании отчета
        /// </summary>
        /// <param name="parametres"></param>
        public void SetParams(List<PluginParametr> parametres)
        {
            // Keeps a reference to the caller's list, so changes the caller makes later are seen
            // when DoTask runs.
            _parametres = parametres;
        }
    }
}
