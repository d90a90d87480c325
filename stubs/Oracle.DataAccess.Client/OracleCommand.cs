// Stand-in for Oracle's ODP.NET client (Oracle.DataAccess.Client): turns an Oracle command into a
// PostgreSQL one. Its own dialect work is only this: "X.nextval from dual" becomes nextval('X'), and a
// stored procedure is called as "select * from name(arguments in array order)". The rest of the SQL
// goes as written; the ":name" placeholders are read by Npgsql.
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public class OracleCommand
    {
        private static readonly Regex NextVal = new Regex(@"(\w+)\.nextval\s+from\s+dual", RegexOptions.IgnoreCase);
        private static readonly Regex Placeholder = new Regex(@"(?<![:\w]):\w+");

        private readonly string commandText;

        internal OracleConnection Connection { get; }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            this.commandText = commandText;
            Connection = connection;
        }

        public CommandType CommandType { get; set; } = CommandType.Text;

        /// <summary>
        /// As in Oracle's client: false binds the parameters to the placeholders in order.
        /// </summary>
        public bool BindByName { get; set; }

        public List<OracleParameter> Parameters { get; } = new List<OracleParameter>();

        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand command = ToNpgsql())
            {
                return command.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (NpgsqlCommand command = ToNpgsql())
            {
                return command.ExecuteScalar();
            }
        }

        internal NpgsqlCommand ToNpgsql()
        {
            NpgsqlCommand command = new NpgsqlCommand { Connection = Connection.Session };
            if (CommandType == CommandType.StoredProcedure)
            {
                // The output parameters are the refcursors of the function's result row.
                List<string> arguments = new List<string>();
                foreach (OracleParameter parameter in Parameters)
                {
                    if (parameter.Direction != ParameterDirection.Output)
                    {
                        command.Parameters.Add(parameter.ToNpgsql(false));
                        arguments.Add("$" + command.Parameters.Count);
                    }
                }
                command.CommandText = "select * from " + commandText + "(" + string.Join(",", arguments) + ")";
                return command;
            }
            string sql = NextVal.Replace(commandText, "nextval('$1')");
            if (!BindByName)
            {
                int position = 0;
                sql = Placeholder.Replace(sql, match => "$" + ++position);
            }
            command.CommandText = sql;
            foreach (OracleParameter parameter in Parameters)
            {
                command.Parameters.Add(parameter.ToNpgsql(BindByName));
            }
            return command;
        }
    }
}
