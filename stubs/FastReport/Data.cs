// Stand-in for the report engine's data dictionary: connections, their tables and the tables'
// command parameters, as a report file declares them.
using System.Collections.Generic;

namespace FastReport.Data
{
    public class DataConnectionBase
    {
        public DataConnectionBase()
        {
            Tables = new List<TableDataSource>();
        }

        public string Name { get; set; }
        public string ConnectionString { get; set; }
        public List<TableDataSource> Tables { get; private set; }
    }

    public class TableDataSource
    {
        public TableDataSource()
        {
            Parameters = new CommandParameterCollection();
        }

        public string Name { get; set; }
        public string SelectCommand { get; set; }
        public CommandParameterCollection Parameters { get; private set; }
    }

    public class CommandParameter
    {
        public string Name { get; set; }

        /// <summary>The integer value of an OdbcType.</summary>
        public int DataType { get; set; }

        public string Expression { get; set; }
    }

    public class CommandParameterCollection
    {
        private readonly List<CommandParameter> _items = new List<CommandParameter>();

        public int Count { get { return _items.Count; } }

        public CommandParameter this[int index] { get { return _items[index]; } }

        internal void Add(CommandParameter parameter)
        {
            _items.Add(parameter);
        }
    }
}
