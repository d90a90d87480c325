// Stand-in for Oracle's ODP.NET client (Oracle.DataAccess.Client): a named, typed value that goes to
// PostgreSQL as its declared type.
using System;
using System.Data;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.DataAccess.Client
{
    public class OracleParameter
    {
        /// <summary>
        /// In this stub the name, type, value and direction are fixed by the constructor and not
        /// public, unlike ODP.NET, whose OracleParameter exposes ParameterName, OracleDbType, Value
        /// and Direction as public settable properties.
        /// </summary>
        private readonly string name;
        private readonly OracleDbType type;
        private readonly object value;

        internal ParameterDirection Direction { get; }

        public OracleParameter(string name, OracleDbType type, object value, ParameterDirection direction)
        {
            this.name = name;
            this.type = type;
            this.value = value;
            Direction = direction;
        }

        public OracleParameter(string name, OracleDbType type, ParameterDirection direction)
            : this(name, type, null, direction)
        {
        }

        /// <summary>
        /// A named parameter loses the ":" of the SQL text; an unnamed one is bound by position.
        /// </summary>
        internal NpgsqlParameter ToNpgsql(bool named)
        {
            NpgsqlParameter parameter = new NpgsqlParameter { NpgsqlDbType = PostgresType(), Value = PostgresValue() };
            if (named)
            {
                parameter.ParameterName = name.TrimStart(':');
            }
            return parameter;
        }

        private NpgsqlDbType PostgresType()
        {
            switch (type)
            {
                case OracleDbType.Int32: return NpgsqlDbType.Integer;
                case OracleDbType.Decimal: return NpgsqlDbType.Numeric;
                case OracleDbType.Double: return NpgsqlDbType.Double;
                case OracleDbType.Date:
                case OracleDbType.TimeStamp: return NpgsqlDbType.Timestamp;
                case OracleDbType.RefCursor: return NpgsqlDbType.Refcursor;
                default: return NpgsqlDbType.Text;
            }
        }

        private object PostgresValue()
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            CultureInfo invariant = CultureInfo.InvariantCulture;
            switch (type)
            {
                case OracleDbType.Int32: return Convert.ToInt32(value, invariant);
                case OracleDbType.Decimal: return Convert.ToDecimal(value, invariant);
                case OracleDbType.Double: return Convert.ToDouble(value, invariant);
                case OracleDbType.Date:
                case OracleDbType.TimeStamp: return Convert.ToDateTime(value, invariant);
            }
            // Oracle keeps an empty string as NULL. A date given as text takes the ISO form.
            string text = value is DateTime date ? date.ToString("s", invariant) : Convert.ToString(value, invariant);
            return text.Length == 0 ? DBNull.Value : text;
        }
    }
}
