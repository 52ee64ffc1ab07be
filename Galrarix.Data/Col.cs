namespace Galrarix.Data
{
    /// <summary>
    /// A column and the value written to it. An expression column ("SortID+1") is written into the SQL as given.
    /// </summary>
    public class Col
    {
        public Col(string name, object value) : this(name, value, false) { }

        public Col(string name, object value, bool isExpression)
        {
            Name = name;
            Value = value;
            IsExpression = isExpression;
        }

        public string Name { get; set; }
        public object Value { get; set; }
        public bool IsExpression { get; set; }
    }

    /// <summary>
    /// Comparison of a search condition.
    /// </summary>
    public enum OperateChar
    {
        等于,
        大于,
        大于等于,
        小于,
        小于等于,
        like,
        /// <summary>The value is a ready list such as "'a','b'", spliced as the caller gives it.</summary>
        @in,
        equal = 等于,
        Equal = 等于,
        Like = like
    }

    /// <summary>
    /// How a search condition joins the one before it.
    /// </summary>
    public enum LogicChar
    {
        AND,
        与 = AND
    }

    /// <summary>
    /// One condition of a WHERE clause.
    /// </summary>
    public class SearchParameter
    {
        public SearchParameter(string field, object value) : this(field, value, OperateChar.等于) { }

        public SearchParameter(string field, object value, OperateChar operate) : this(field, value, operate, LogicChar.AND) { }

        public SearchParameter(string field, object value, OperateChar operate, LogicChar logic)
        {
            Field = field;
            Value = value;
            Operate = operate;
            Logic = logic;
        }

        public string Field { get; set; }
        public object Value { get; set; }
        public OperateChar Operate { get; set; }
        public LogicChar Logic { get; set; }
    }
}
