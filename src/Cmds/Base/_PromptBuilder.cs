/*
 * Base for builders that gather input through command-line prompts on one drawing. Each typed
 * helper wraps an Editor prompt in a lambda and passes it to PromptSomething. That method turns
 * any status other than OK, such as cancel, none or error, into a PromptException carrying the
 * message. It optionally echoes the value and then writes a newline. Subclasses implement Build to
 * chain these prompts, and ParameterBuilder adds the Parameter they fill in. Selection differs: a
 * selection that is not OK yields an empty list instead of throwing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Alrato.DiG.CAD.Main.Diagnostics;
using Alrato.DiG.CAD.Main.Utils;
using Alrato.DiG.Core.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Alrato.DiG.CAD.Main.Cmds.Base;

/// <summary>
/// 提示生成器
/// </summary>
public abstract class PromptBuilder(Document document)
{
    /// <summary>
    /// 图纸
    /// </summary>
    public Document Document { get; } = document;
    /// <summary>
    /// Echo applies to integer, enum and point prompts; double and keyword prompts pass false and
    /// never echo.
    /// </summary>
    protected bool _logResultToConsole = true;

    /// <summary>
    /// 构建
    /// </summary>
    /// <returns></returns>
    /// <exception cref="PromptException"></exception>
    /// <exception cref="Exception"></exception>
    public abstract bool Build();

    protected int PromptInt(string message, int? defaultValue = null)
    {
        return PromptSomething(Document, message,
            () =>
            {
                var editor = Document.Editor;
                // A null default leaves UseDefaultValue off, so the 0 is only a placeholder and is
                // not offered to the user.
                PromptIntegerOptions options = new(message)
                {
                    DefaultValue = defaultValue ?? 0,
                    UseDefaultValue = defaultValue is not null
                };
                var result = editor.GetInteger(options);
                return new PromptResultWrapper<int>(result.Status, result.Value);
            },
            _logResultToConsole);
    }

    protected TEnum PromptEnumAuto<TEnum>(TEnum defaultValue, string? preMessage = null)
        where TEnum : Enum
    {
        return PromptEnum(preMessage.CombineEnumMessage(defaultValue), defaultValue);
    }

    protected TEnum PromptEnum<TEnum>(string message, TEnum defaultValue) where TEnum : Enum
    {
        // The enum is prompted as an integer. The default's numeric value is offered, and the
        // typed number must equal one of the enum's values; for values 0, 1 and 2, typing 5 throws
        // a message listing "0,1,2".
        int result = PromptInt(message, Convert.ToInt32(defaultValue));
        List<TEnum> values = Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToList();
        List<int> value_datas = values.Cast<int>().ToList();
        // With several members sharing a number, the first in Enum.GetValues order is returned.
        int index = value_datas.IndexOf(result);
        if (index < 0)
        {
            // A plain System.Exception, not a PromptException, so callers catching only
            // PromptException do not see it.
            throw new System.Exception("非法值, 请输入以下值中的一个：" + string.Join(",", value_datas));
        }

        return values[index];
    }

    /// <summary>
    /// 提示位置
    /// </summary>
    /// <param name="message">提示</param>
    /// <param name="convertZValueToZero">将Z轴坐标重置为0</param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="PromptException"></exception>
    protected Point3d PromptPostion(string message, bool convertZValueToZero = true)
    {
        var point = PromptSomething(Document, message,
           () =>
           {
               PromptPointOptions options = new(message);
               var result = Document.Editor.GetPoint(options);
               return new PromptResultWrapper<Point3d>(result.Status, result.Value);
           },
            _logResultToConsole);

        // Z is zeroed by default: a pick at (10, 5, 3) returns (10, 5, 0).
        if (convertZValueToZero)
            point = new(point.X, point.Y, 0);
        return point;
    }

    /// <summary>
    /// 提示数值
    /// </summary>
    /// <param name="message">提示</param>
    /// <param name="defaultValue">默认值</param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="PromptException"></exception>
    protected double PromptDouble(string message, double? defaultValue = 0)
    {
        // The parameter defaults to 0, so without an argument Enter accepts 0; only an explicit
        // null turns the default off.
        return PromptSomething(Document, message,
            () =>
            {
                var editor = Document.Editor;
                PromptDoubleOptions options = new(message)
                {
                    DefaultValue = defaultValue ?? 0,
                    UseDefaultValue = defaultValue is not null
                };
                var result = editor.GetDouble(options);
                return new PromptResultWrapper<double>(result.Status, result.Value);
            },
            false);
    }

    /// <summary>
    /// 提示关键字
    /// </summary>
    /// <param name="message">提示</param>
    /// <param name="keywords">关键字</param>
    /// <returns>关键字</returns>
    /// <exception cref="Exception"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="PromptException"></exception>
    protected string PromptKeywords(string message, params string[] keywords)
    {
        return PromptSomething(Document, message, () =>
        {
            // AllowNone lets the user press Enter, which returns a None status; PromptSomething
            // turns that into a PromptException like a cancel.
            PromptKeywordOptions kwOpts = new(message)
            {
                AllowNone = true,
            };
            foreach (var k in keywords)
            {
                kwOpts.Keywords.Add(k);
            }
            PromptResult pr = Document.Editor.GetKeywords(kwOpts);
            return new PromptResultWrapper<string>(pr.Status, pr.StringResult);
        }, false);
    }

    /// <summary>
    /// 提示选择对象
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    protected IReadOnlyList<ObjectId> PromptSelection(SelectionFilter? filter = null)
    {
        PromptSelectionResult objects;
        // Without a filter every picked object is accepted.
        if (filter is null)
            objects = Document.Editor.GetSelection();
        else
            objects = Document.Editor.GetSelection(filter);

        PromptStatus rt = objects.Status;
        // Cancel or an empty pick returns an empty list rather than throwing, unlike the other
        // prompt helpers.
        if (rt != PromptStatus.OK)
        {
            return [];
        }
        else
        {
            return objects.Value.GetObjectIds();
        }

    }

    private static TValue PromptSomething<TValue>(Document document, string message,
        Func<PromptResultWrapper<TValue>> getFunc,
        bool logResultToConsole = false)
    {
        // The lambda runs the actual Editor prompt; its wrapper gives every result type the same
        // status and value shape.
        var result = getFunc.Invoke();
        if (result.Status != PromptStatus.OK)
            throw new PromptException(result.Status, message);

        if (logResultToConsole)
        {
            document.Editor.WriteMessage(result.ToString());
        }

        // Written after every successful prompt, echoed or not, so the next output starts on a new
        // line.
        document.Editor.WriteMessage(Environment.NewLine);
        return result.Value;
    }
}

/// <summary>
/// Pairs a prompt's status with its value so PromptSomething can check and return results of any
/// type in one way; ToString gives the value's own text for the echo.
/// </summary>
public sealed class PromptResultWrapper<TValue>(PromptStatus status, TValue value)
{
    public PromptStatus Status { get; } = status;
    public TValue Value { get; } = value;

    public override string ToString() => Value.ToString()!;
}

/// <summary>
/// 提示生成器
/// </summary>
/// <typeparam name="TParameter"></typeparam>
public abstract class ParameterBuilder<TParameter> : PromptBuilder
    where TParameter : Parameter
{
    /// <summary>
    /// The parameter is stored as given; builders fill its fields through the prompt helpers when
    /// Build runs.
    /// </summary>
    protected ParameterBuilder(Document document, TParameter parameter) : base(document)
    {
        Parameter = parameter;
    }

    /// <summary>
    /// 建立的参数
    /// </summary>
    public TParameter Parameter { get; set; }
}
