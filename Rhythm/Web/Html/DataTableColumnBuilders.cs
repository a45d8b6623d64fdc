/*
 * Defines the column model of the data table: per-column builders record an expression and output
 * settings, and the matching options classes turn these into per-row string output functions in
 * Build. The column set builder collects one optional key column, one optional nav column and any
 * number of data columns, and DataTableColumnSetOptions.Build builds them and orders them key,
 * nav, preset columns, then data columns. Output is resolved in layers: Raw reads the value,
 * OutputRaw turns it into text, OutputCustom can take its place, and normal columns may pass the
 * text through a typed pipeline chain. Build must run after the builder calls it should see, since
 * Raw, OutputRaw and Output are only filled while they are null.
 */
using Newtonsoft.Json;
using Rhythm.Data.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Rhythm.Web.Html
{
    public class DataTableColumnCheckableBuilder<TModel>
    {
        /// <summary>
        /// Build returns the same instance, so the options a column stores stay linked to this
        /// builder's later calls.
        /// </summary>
        internal Options options = new Options();

        public class Options
        {
            public bool IsAllowMultiple { get; set; }

            /// <summary>
            /// Enabled is a per-row delegate and is left out of JSON output; IsAllowMultiple is
            /// serialized.
            /// </summary>
            [JsonIgnore]
            public Func<TModel, bool> Enabled { get; set; }

            internal Options Build()
            {
                return this;
            }
        }

        public DataTableColumnCheckableBuilder<TModel> Multiple()
        {
            options.IsAllowMultiple = true;
            return this;
        }

        public DataTableColumnCheckableBuilder<TModel> Enabled(Func<TModel, bool> enabledCondition)
        {
            options.Enabled = enabledCondition;
            return this;
        }

    }

    public abstract class DataTableColumnOptions<TModel> : IHasPropertyOptions
    {
        /// <summary>
        /// When true, Build copies OutputRaw into Tooltip, so each row's tooltip is its raw text.
        /// The key builder's Title() sets this flag and the normal builder's Tooltip clears it.
        /// </summary>
        internal bool TooltipOutputDefault;

        public Type DeclaringType { get; set; }
        public string FullName { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        public Type Type { get; set; }

        [JsonIgnore]
        public LambdaExpression Expression { get; set; }

        [JsonIgnore]
        public System.Reflection.PropertyInfo PropertyInfo { get; set; }

        [JsonIgnore]
        public Type PropertyType { get; set; }

        /// <summary>
        /// Display 特性
        /// </summary>
        public System.ComponentModel.DataAnnotations.DisplayAttribute DisplayAttribute { get; set; }

        /// <summary>
        /// DisplayName 特性
        /// </summary>
        public System.ComponentModel.DisplayNameAttribute DisplayNameAttribute { get; set; }

        [JsonIgnore]
        public Func<TModel, string> Url { get; set; }

        /// <summary>
        /// 定制的输出函数
        /// </summary>
        [JsonIgnore]
        public Func<TModel, string> OutputCustom { get; set; }

        /// <summary>
        /// 最原始的输出函数
        /// </summary>
        [JsonIgnore]
        public Func<TModel, string> OutputRaw { get; set; }

        /// <summary>
        /// 经过管道处理的最终的输出函数
        /// </summary>
        [JsonIgnore]
        public Func<TModel, string> Output { get; set; }

        [JsonIgnore]
        public Func<TModel, string> Tooltip { get; set; }

        public string Title { get; set; }

        public DataTableColumnCheckableBuilder<TModel>.Options Checkable { get; set; }

        /// <summary>
        /// Common last step of every column Build: derived classes call it after setting their
        /// output functions, and it hands the options to CommonBuilder.BuildProperty.
        /// </summary>
        public virtual DataTableColumnOptions<TModel> Build()
        {
            CommonBuilder.BuildProperty(this);
            return this;
        }
    }

    public abstract class DataTableColumnOptions<TModel, TProperty> : DataTableColumnOptions<TModel>
    {
        Expression<Func<TModel, TProperty>> expr;
        Expression<Func<TModel, TProperty>> nullSafeExpression;

        /// <summary>
        /// Raw 修饰器
        /// </summary>
        public Func<TModel, TProperty> Raw { get; set; }


        public override DataTableColumnOptions<TModel> Build()
        {
            // Expression must hold an Expression<Func<TModel, TProperty>>. The column builder
            // constructors store exactly that type; any other lambda makes this cast throw
            // InvalidCastException.
            expr = (Expression<Func<TModel, TProperty>>)Expression;
            nullSafeExpression = Linq.ExpressionUtility.NullSafeEvalWrap(expr);
            bool isUserDefinedRaw = true;

            // Prefix for the error texts, naming the wrapped expression so that a failure while
            // rendering points back to its column.
            var exprInfo = "通过表达式 Lambda 表达式'" + nullSafeExpression.ToString() + "'创建输出函数时出错，\n";

            // A Raw given by the caller is kept, and Raw is compiled from the wrapped expression
            // only when it is absent. The flag then picks which hint is appended to OutputRaw's
            // error text.
            if (Raw == null)
            {
                isUserDefinedRaw = false;
                Raw = OutputHelper.Raw(nullSafeExpression, exprInfo + "出错可能是由于 DataTable 中定义的属性访问有多级，如 m.Province.Name，其中有一级访问时发生异常，请改为自定义 Output 的方式调试出错原因。 ");
            }

            // Filled only when null, so a repeated Build keeps the first function.
            // OutputHelper.Output turns Raw's TProperty result into text.
            if (OutputRaw == null)
            {
                OutputRaw = OutputHelper.Output(Raw,
                    exprInfo + (isUserDefinedRaw ? "请检查 DataTable 的自定义 Output。" : "出错可能是由于 DataTable 中定义的属性访问有多级，如 m.Province.Name，其中有一级访问时发生异常，请改为自定义 Output 的方式调试出错原因。 "));
            }

            // While the flag is set, Tooltip is reassigned on every Build, even if a function was
            // given in between.
            if (TooltipOutputDefault)
            {
                Tooltip = OutputRaw;
            }

            // The base step runs last, once Raw and OutputRaw exist.
            base.Build();

            return this;
        }
    }

    public class DataTableColumnSetOptions<TModel>
    {
        public string Id { get; set; }

        public DataTableColumnOptions<TModel> KeyColumn { get; set; }
        public DataTableColumnOptions<TModel> NavColumn { get; set; }

        /// <summary>
        /// Filled by AddColumn in call order and kept separate from Columns until Build merges
        /// them.
        /// </summary>
        public List<DataTableColumnOptions<TModel>> DataColumns = new List<DataTableColumnOptions<TModel>>();

        public List<DataTableColumnOptions<TModel>> Columns = new List<DataTableColumnOptions<TModel>>();

        public DataTableColumnSetOptions<TModel> Build()
        {
            // The key column is already built by its Add method, so this builds it a second time;
            // the nav column is built only here.
            if (KeyColumn != null)
            {
                KeyColumn.Build();
            }

            if (NavColumn != null)
            {
                NavColumn.Build();
            }

            var dataColumns = DataColumns;
            for (int i = 0; i < dataColumns.Count; i++)
            {
                dataColumns[i].Build();
            }

            // With no preset columns, a new list is copied from DataColumns, so later changes to
            // DataColumns do not show in Columns; preset columns stay in front of the data
            // columns.
            if (Columns.Count == 0)
            {
                Columns = new List<DataTableColumnOptions<TModel>>(dataColumns);
            }
            else
            {
                Columns.AddRange(dataColumns);
            }

            // The nav column is inserted at 0 before the key column is, so the key column ends up
            // first. Example: DataColumns [A, B], nav N, key K and an empty Columns list give [K,
            // N, A, B].
            if (NavColumn != null)
            {
                Columns.Insert(0, NavColumn);
            }

            if (KeyColumn != null)
            {
                Columns.Insert(0, KeyColumn);
            }

            return this;
        }
    }

    public class DataTableColumnSetBuilder<TModel>
    {
        /// <summary>
        /// 添加关键列
        /// </summary>
        public DataTableKeyColumnBuilder<TModel, TProperty> AddKeyColumn<TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            // The key column is built at once, before the caller chains Url, Checkable or Title on
            // the returned builder. Title() therefore affects Tooltip only through the second
            // Build run by DataTableColumnSetOptions.Build. A later call replaces the key column.
            var b = new DataTableKeyColumnBuilder<TModel, TProperty>(expression);
            options.KeyColumn = b.options.Build();
            return b;
        }

        public DataTableNormalColumnBuilder<TModel, TProperty> AddNavColumn<TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            // Stored unbuilt and replacing any earlier nav column, so one set keeps at most one
            // nav column; it is built only when the set is built.
            var b = new DataTableNormalColumnBuilder<TModel, TProperty>(expression);
            options.NavColumn = b.options;
            return b;
        }

        /// <summary>
        /// 添加一个数据列
        /// </summary>
        public DataTableNormalColumnBuilder<TModel, TProperty> AddColumn<TProperty>(Expression<Func<TModel, TProperty>> expression)
        {
            // Stored unbuilt, so chained calls such as Output or AddPipeline made after this are
            // seen when the set is built.
            var b = new DataTableNormalColumnBuilder<TModel, TProperty>(expression);
            options.DataColumns.Add(b.options);
            return b;
        }
        internal DataTableColumnSetOptions<TModel> options = new DataTableColumnSetOptions<TModel>();
    }

    public class DataTableKeyColumnBuilder<TModel, TProperty>
    {
        public DataTableKeyColumnBuilder()
        {

        }
        public DataTableKeyColumnBuilder(Expression<Func<TModel, TProperty>> expression, Func<TModel, string> output = null)
        {
            options.Expression = expression;

        }
        internal DataTableKeyColumnOptions<TModel, TProperty> options = new DataTableKeyColumnOptions<TModel, TProperty>();

        public DataTableKeyColumnBuilder<TModel, TProperty> Url(Func<TModel, string> urlBuilder)
        {
            options.Url = urlBuilder;
            return this;
        }

        /// <summary>
        /// Runs builderFunc at once on a new checkable builder and stores the resulting options on
        /// the column.
        /// </summary>
        public DataTableKeyColumnBuilder<TModel, TProperty> Checkable(Action<DataTableColumnCheckableBuilder<TModel>> builderFunc)
        {
            var b = new DataTableColumnCheckableBuilder<TModel>();
            builderFunc(b);
            options.Checkable = b.options;
            return this;
        }

        /// <summary>
        /// Turns on the default tooltip: Build will set Tooltip to the column's OutputRaw.
        /// </summary>
        public DataTableKeyColumnBuilder<TModel, TProperty> Title()
        {
            options.TooltipOutputDefault = true;
            return this;
        }

        /// <summary>
        /// 设置 Header 的 title 属性值
        /// </summary>
        public DataTableKeyColumnBuilder<TModel, TProperty> Title(Func<TModel, string> outputFunc)
        {
            // Leaves TooltipOutputDefault unchanged, so after Title() this function is overwritten
            // by OutputRaw at the next Build.
            options.Tooltip = outputFunc;
            return this;
        }
    }

    public class DataTableKeyColumnOptions<TModel, TProperty> : DataTableColumnOptions<TModel, TProperty>
    {
        public override DataTableColumnOptions<TModel> Build()
        {
            base.Build();

            // A key column takes OutputCustom when it is set, else OutputRaw, with no pipeline
            // step.
            if (Output == null)
            {
                Output = OutputCustom ?? OutputRaw;
            }
            return this;
        }
    }

    public class DataTableNormalColumnBuilder<TModel, TProperty> : IPipelineContainer
    {
        public DataTableNormalColumnBuilder(Expression<Func<TModel, TProperty>> expression)
        {
            options.Expression = expression;
        }

        internal DataTableNormalColumnOptions<TModel, TProperty> options = new DataTableNormalColumnOptions<TModel, TProperty>();

        public DataTableNormalColumnBuilder<TModel, TProperty> Url(Func<TModel, string> urlBuilder)
        {
            options.Url = urlBuilder;
            return this;
        }

        /// <summary>
        /// Routes the interface call to the public AddPipeline so both paths share the null and
        /// type checks.
        /// </summary>
        void IPipelineContainer.AddPipeline<TIn, TOut>(IPipeline<TIn, TOut> pipeline)
        {
            AddPipeline(pipeline);
        }

        public DataTableNormalColumnBuilder<TModel, TProperty> AddPipeline<TIn, TOut>(IPipeline<TIn, TOut> pipeline)
        {
            if (pipeline == null)
                throw new ArgumentNullException(nameof(pipeline));

            var outputPipelines = options.OutputPipelines;
            // The list is created with the first pipeline, so OutputPipelines stays null for
            // columns that have none.
            if (outputPipelines == null)
            {
                options.OutputPipelines = outputPipelines = new List<PipelineOptions>();
            }

            var currentInType = TypeTable<TIn>.Type;
            var currentOutType = TypeTable<TOut>.Type;

            // Only neighbouring stages are checked: the new TIn must accept the previous TOut.
            // Example: after a string→int stage, a stage taking object passes because object
            // accepts int, while a stage taking long throws ArgumentException because long is not
            // assignable from int.
            if (outputPipelines.Count > 0)
            {
                var lastPipelineOptions = outputPipelines[outputPipelines.Count - 1];
                if (!currentInType.IsAssignableFrom(lastPipelineOptions.OutType))
                {
                    throw new ArgumentException("the previous pipeline TOut parameter type '" + lastPipelineOptions.OutType.FullName + "' can't cast to next pipeline TIn paramater type '" + currentInType.FullName + "'", nameof(pipeline));
                }
            }

            // Handler erases the types so the stages can be chained as object. The (TIn) cast runs
            // per row, so the first stage receives the column's text string and its TIn must
            // accept it.
            outputPipelines.Add(new PipelineOptions
            {
                Pipeline = pipeline,
                InType = currentInType,
                OutType = currentOutType,
                Handler = arg => pipeline.Process((TIn)arg)
            });

            return this;
        }

        /// <summary>
        /// 定制自己的输出
        /// </summary>
        public DataTableNormalColumnBuilder<TModel, TProperty> Output(Func<TModel, string> outputFunc)
        {
            // This function replaces OutputRaw as the text fed into any pipelines; Raw and
            // OutputRaw are still built.
            options.OutputCustom = outputFunc;
            return this;
        }

        /// <summary>
        /// 设置 Header 标题
        /// </summary>
        public DataTableNormalColumnBuilder<TModel, TProperty> Title(string title)
        {
            options.Title = title;
            return this;
        }

        /// <summary>
        /// 设置 Title 属性值。
        /// </summary>
        public DataTableNormalColumnBuilder<TModel, TProperty> Tooltip(Func<TModel, string> outputFunc)
        {
            // TooltipOutputDefault is cleared, so Build keeps this function.
            options.TooltipOutputDefault = false;
            options.Tooltip = outputFunc;
            return this;
        }
    }

    public class DataTableNormalColumnOptions<TModel, TProperty> : DataTableColumnOptions<TModel, TProperty>
    {
        internal List<PipelineOptions> OutputPipelines { get; set; }
        public override DataTableColumnOptions<TModel> Build()
        {
            base.Build();

            // An Output set beforehand is kept as is, and the pipelines are not applied to it.
            if (Output == null)
            {
                var opt = OutputCustom ?? OutputRaw;

                var pipelineOptions = OutputPipelines;
                if (pipelineOptions != null && pipelineOptions.Count > 0)
                {
                    // The stages are copied into an array here, so stages added after Build do not
                    // change Output.
                    PipelineOptions[] pss = pipelineOptions.ToArray();
                    // Example: with the row text "3", a string→int stage and then an int→bool
                    // stage, the chain yields a bool, which ConvertToString turns back into text.
                    Output = m => OutputHelper.ConvertToString(OutputPipeline(opt, pss, m));
                }
                else
                {
                    Output = opt;
                }
            }
            return this;
        }

        /// <summary>
        /// Feeds each stage the result of the one before, in insertion order, starting from opt's
        /// string for the row.
        /// </summary>
        private static object OutputPipeline(Func<TModel, string> opt, PipelineOptions[] ps, TModel model)
        {
            object obj = opt(model);
            for (int i = 0; i < ps.Length; i++)
            {
                obj = ps[i].Handler(obj);
            }
            return obj;
        }
    }
}
