using System;
using System.Threading.Tasks;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Dialogs;

/// <summary>
///   Контейнер с данными для создания кнопки диалога
/// </summary>
public sealed record CustomDialogButtonParameters
{
    /// <summary>
    ///   Конструктор класса <see cref="CustomDialogButtonParameters"/>.
    /// </summary>
    /// <param name="caption">Заголовок кнопки.</param>
    /// <param name="action">Идентификатор команды в системе трекинга</param>
    public CustomDialogButtonParameters(string caption, TrackingKey action)
    {
        Caption = caption;
        Action = action;
    }

    /// <summary>
    ///   Получает заголовок кнопки.
    /// </summary>
    public string Caption { get; }

    /// <summary>
    ///   Получает идентификатор команды в системе трекинга.
    /// </summary>
    public TrackingKey Action { get; }

    /// <summary>
    ///   Получает или задает команду, которая должна быть выполнена при нажатии на кнопку.
    /// </summary>
    public Func<Task> Execute { get; init; }

    /// <summary>
    ///   Получает или задает функцию,
    ///   вычисляющую примечания к команде в зависимости от
    ///   контекста, переданного кнопке.
    /// </summary>
    public Func<IViewModel, object> NotesFunc { get; init; } = static _ => null;

    /// <inheritdoc cref="object.ToString"/>
    public override string ToString()
    {
        // Replaces the record's generated ToString; the output shape is
        // "CustomDialogButtonParameters { Caption = ..., Action = ..., Execute = ..., NotesFunc =
        // ... }".
        var builder = new System.Text.StringBuilder();
        builder.Append(nameof(CustomDialogButtonParameters));
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');

        return builder.ToString();
    }

    /// <summary>
    /// Writes every member in declaration order and always returns true, so ToString always adds a
    /// space before the closing brace. Delegates print through their type name, not their target.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder e)
    {
        e.Append(nameof(Caption));
        e.Append(" = ");
        e.Append(Caption);
        e.Append(", ");
        e.Append(nameof(Action));
        e.Append(" = ");
        e.Append(Action);
        e.Append(", ");
        e.Append(nameof(Execute));
        e.Append(" = ");
        e.Append(Execute);
        e.Append(", ");
        e.Append(nameof(NotesFunc));
        e.Append(" = ");
        e.Append(NotesFunc);
        return true;
    }

    /// <summary>
    /// Shared placeholder for the cancel button of single-button dialogs, so
    /// CancelCommandParameters is never null and passes the constructor's null check. Its Execute
    /// is left null, so nothing may invoke it unless ShowCancel is true.
    /// </summary>
    public static readonly CustomDialogButtonParameters Empty = new(string.Empty, TrackingKey.None);
}
