// Stand-in for the report engine ReportPlugin uses, with the members it calls: a report template
// (.frx) read into connections, tables and parameters, and a plain preview window that shows the
// tables' rows from the connections' XML files and the parameter values. No layout, print or
// export engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using FastReport.Data;

namespace FastReport
{
    public class Report : IDisposable
    {
        public Report()
        {
            Dictionary = new Dictionary();
        }

        public Dictionary Dictionary { get; private set; }

        /// <summary>The control inside the preview window once Show has run.</summary>
        public PreviewControl Preview { get; private set; }

        /// <summary>Reads a report file: the connections, their tables and the parameters of its Dictionary.</summary>
        public void LoadFromString(string text)
        {
            Dictionary = new Dictionary();
            var dictionary = XDocument.Parse(text).Root.Element("Dictionary");
            if (dictionary == null)
                return;
            foreach (var element in dictionary.Elements())
            {
                if (element.Name.LocalName == "Parameter")
                {
                    string typeName = (string)element.Attribute("DataType");
                    Dictionary.Parameters.Add(new Parameter
                    {
                        Name = (string)element.Attribute("Name"),
                        DataType = string.IsNullOrEmpty(typeName) ? typeof(string) : Type.GetType(typeName, true),
                        Expression = (string)element.Attribute("Expression") ?? "",
                        Description = (string)element.Attribute("Description") ?? ""
                    });
                }
                else if (element.Name.LocalName.EndsWith("DataConnection"))
                {
                    var connection = new DataConnectionBase
                    {
                        Name = (string)element.Attribute("Name"),
                        ConnectionString = (string)element.Attribute("ConnectionString") ?? ""
                    };
                    foreach (var table in element.Elements("TableDataSource"))
                    {
                        var source = new TableDataSource
                        {
                            Name = (string)table.Attribute("Name"),
                            SelectCommand = (string)table.Attribute("SelectCommand") ?? ""
                        };
                        foreach (var parameter in table.Elements("CommandParameter"))
                            source.Parameters.Add(new CommandParameter
                            {
                                Name = (string)parameter.Attribute("Name"),
                                DataType = (int?)parameter.Attribute("DataType") ?? 0,
                                Expression = (string)parameter.Attribute("Expression") ?? ""
                            });
                        connection.Tables.Add(source);
                    }
                    Dictionary.Connections.Add(connection);
                }
            }
        }

        /// <summary>The declared parameter of that name, or null.</summary>
        public Parameter GetParameter(string name)
        {
            return Dictionary.Parameters.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>Sets the parameter's value, declaring it when the report does not.</summary>
        public void SetParameterValue(string name, object value)
        {
            var parameter = GetParameter(name);
            if (parameter == null)
            {
                parameter = new Parameter { Name = name, DataType = value == null ? typeof(object) : value.GetType(), Expression = "", Description = "" };
                Dictionary.Parameters.Add(parameter);
            }
            parameter.Value = value;
        }

        public void SetParent(object parent)
        {
        }

        /// <summary>
        /// Opens the preview window with the current EnvironmentSettings; a zero owner handle
        /// stands for the desktop.
        /// </summary>
        public void Show(bool modal, IWin32Window owner)
        {
            var settings = new EnvironmentSettings().PreviewSettings;
            Preview = new PreviewControl(this) { Dock = DockStyle.Fill };
            var form = new Form { Text = settings.Text, ShowInTaskbar = settings.ShowInTaskbar, Size = new System.Drawing.Size(800, 600) };
            form.Controls.Add(Preview);
            if (owner != null && owner.Handle != IntPtr.Zero)
                form.Owner = Control.FromHandle(owner.Handle) as Form;
            if (modal)
                form.ShowDialog();
            else
                form.Show();
        }

        public void Dispose()
        {
            Dictionary = new Dictionary();
        }
    }

    public class Dictionary
    {
        public Dictionary()
        {
            Connections = new List<DataConnectionBase>();
            Parameters = new List<Parameter>();
        }

        public List<DataConnectionBase> Connections { get; private set; }
        public List<Parameter> Parameters { get; private set; }
    }

    public class Parameter
    {
        public string Name { get; set; }
        public Type DataType { get; set; }
        public string Expression { get; set; }
        public string Description { get; set; }
        public object Value { get; set; }
    }
}
