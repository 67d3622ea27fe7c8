/*
 * Reads attributes placed on enum members and builds prompt strings that list each member's title
 * and numeric value. The generic builder also appends a default value. The Type-based builder
 * falls back to the field's text when a member has no title.
 */
using System;
using System.Linq;
using System.Reflection;
using Alrato.DiG.CAD.Main.Attributes;

namespace Alrato.DiG.CAD.Main.Utils;

internal static class EnumExtensions {
    public static TitleAttribute GetTitleAttribute<TEnum>(string value) where TEnum : Enum {
        // Enum.Parse accepts a member name or a numeric string and throws on anything else.
        var enumValue = (TEnum)Enum.Parse(typeof(TEnum), value);
        return GetTitleAttribute(enumValue);
    }

    public static TitleAttribute GetTitleAttribute<TEnum>(this TEnum e) where TEnum : Enum {
        // Reads the attribute from the field named by the value's text. This returns null if the
        // member has no TitleAttribute, and throws if the value is not a single named member.
        return e.GetType().GetField(e.ToString()).GetCustomAttribute<TitleAttribute>();
    }

    public static TAttribute GetEnumAttribute<TEnum, TAttribute>(TEnum e)
        where TEnum : Enum
        where TAttribute : Attribute {
        return e.GetType().GetField(e.ToString()).GetCustomAttribute<TAttribute>();
    }
    
    public static string CombineEnumMessage<TEnum>(this string preMessage, TEnum defaultValue)
        where TEnum : Enum {
        // Every member needs a TitleAttribute, since .Name is read without a null check. For
        // members Left=0 and Right=1, default Right and prefix "Side", the result is
        // "Side[Left(0)/Right(1)]<1>:".
        var descriptionPairs = from p in Enum.GetValues(typeof(TEnum)).Cast<TEnum>()

            select
                $"{GetTitleAttribute(p).Name}({Convert.ToInt32(p)})";
        string enumMessage = string.Join("/", descriptionPairs);
        enumMessage = $"[{enumMessage}]<{Convert.ToInt32(defaultValue)}>:";
        if (!string.IsNullOrEmpty(preMessage)) {
            enumMessage = preMessage + enumMessage;
        }

        return enumMessage;
    }
    
    public static string CombineEnumMessage(string preMessage, Type type) {
        var enumNames = Enum.GetNames(type);
        var descriptionPairs = from p in enumNames

            select
                $"{type.GetField(p).GetCustomAttribute<TitleAttribute>()?.Name ?? p}({Convert.ToInt32(Enum.Parse(type, p))})";
        string enumMessage = string.Join("/", descriptionPairs);
        enumMessage = $"[{enumMessage}]:";
        if (!string.IsNullOrEmpty(preMessage)) {
            enumMessage = preMessage + enumMessage;
        }

        return enumMessage;
    }
}
