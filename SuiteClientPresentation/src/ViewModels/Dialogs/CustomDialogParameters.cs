using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Annotations;

namespace Suite.Client.Presentation.ViewModels.Dialogs;

/// <summary>
/// Параметры пользовательского диалога.
/// </summary>
public record CustomDialogParameters
{
    /// <summary>
    /// Private so that instances come only from the four factories, which fix the valid
    /// combinations of ShowCancel and IsCriticalAction. Every reference argument must be non-null;
    /// the single-button factories satisfy this by passing the shared Empty button.
    /// </summary>
    private CustomDialogParameters
    (
        IViewModel content,
        string title,
        TrackingKey placement,
        CustomDialogButtonParameters defaultCommandParameters,
        CustomDialogButtonParameters cancelCommandParameters,
        bool showCancel,
        bool isCritical = false
    )
    {
        // All five references are checked before any assignment, so a failing check leaves no
        // half-built instance.
        Check.NotNull(content, nameof(content));
        Check.NotNull(title, nameof(title));
        Check.NotNull(placement, nameof(placement));
        Check.NotNull(defaultCommandParameters, nameof(defaultCommandParameters));
        Check.NotNull(cancelCommandParameters, nameof(cancelCommandParameters));

        Content = content;
        Title = title;
        Placement = placement;
        DefaultCommandParameters = defaultCommandParameters;
        CancelCommandParameters = cancelCommandParameters;
        ShowCancel = showCancel;
        IsCriticalAction = isCritical;
    }

    /// <summary>
    /// Получает заголовок диалога.
    /// </summary>
    public string Title { get; }

    /// <summary>
    /// Получает имя места, для которого открывается диалог.
    /// </summary>
    public TrackingKey Placement { get; }

    /// <summary>
    /// Получает данные командной кнопки диалога.
    /// </summary>
    public CustomDialogButtonParameters DefaultCommandParameters { get; }

    /// <summary>
    /// Получает данные кнопки отмены диалога.
    /// </summary>
    public CustomDialogButtonParameters CancelCommandParameters { get; }

    /// <summary>
    /// Получает флаг отображения кнопки отмены;
    /// </summary>
    public bool ShowCancel { get; }

    /// <summary>
    /// Получает флаг критичности действия диалога;
    /// </summary>
    public bool IsCriticalAction { get; }

    /// <summary>
    /// Получает содержимое диалога.
    /// </summary>
    public IViewModel Content { get; }

    /// <summary>
    /// Создает экземпляр модели данных для обычного диалога с одной кнопкой.
    /// </summary>
    /// <param name="title">Заголовок диалога.</param>
    /// <param name="placement">Имя места, для которого открывается диалог.</param>
    /// <param name="defaultCommandParameters">Данные командной кнопки.</param>
    /// <param name="content">Содержимое диалога.</param>
    public static CustomDialogParameters Create
    (
        IViewModel content,
        string title,
        TrackingKey placement,
        CustomDialogButtonParameters defaultCommandParameters)
    {
        // One-button ordinary dialog: the cancel slot holds Empty and ShowCancel is false, so the
        // cancel data must not be read for display or tracking.
        return new
        (
            content,
            title,
            placement,
            defaultCommandParameters,
            CustomDialogButtonParameters.Empty,
            false
        );
    }

    /// <summary>
    /// Создает экземпляр модели данных для обычного диалога с двумя кнопками.
    /// </summary>
    /// <param name="title">Заголовок диалога.</param>
    /// <param name="placement">Имя места, для которого открывается диалог.</param>
    /// <param name="defaultCommandParameters">Данные командной кнопки.</param>
    /// <param name="cancelCommandParameters">Данные кнопки отмены.</param>
    public static CustomDialogParameters Create
    (
        IViewModel content,
        string title,
        TrackingKey placement,
        CustomDialogButtonParameters defaultCommandParameters,
        CustomDialogButtonParameters cancelCommandParameters)
    {
        // Two-button ordinary dialog: ShowCancel is true and isCritical keeps its default false.
        return new
        (
            content,
            title,
            placement,
            defaultCommandParameters,
            cancelCommandParameters,
            true
        );
    }

    /// <summary>
    /// Создает экземпляр модели данных для критического (опасного) диалога с одной кнопкой.
    /// </summary>
    /// <param name="title">Заголовок диалога.</param>
    /// <param name="placement">Имя места, для которого открывается диалог.</param>
    /// <param name="defaultCommandParameters">Данные командной кнопки.</param>
    /// <param name="content">Содержимое диалога.</param>
    public static CustomDialogParameters CreateCritical
    (
        IViewModel content,
        string title,
        TrackingKey placement,
        CustomDialogButtonParameters defaultCommandParameters
    )
    {
        // The two booleans are positional: false is ShowCancel, true is isCritical. Swapping them
        // would produce a non-critical dialog with a visible cancel bound to Empty.
        return new
        (
            content,
            title,
            placement,
            defaultCommandParameters,
            CustomDialogButtonParameters.Empty,
            false,
            true
        );
    }

    /// <summary>
    /// Создает экземпляр модели данных для критического (опасного) диалога с двумя кнопками.
    /// </summary>
    /// <param name="title">Заголовок диалога.</param>
    /// <param name="placement">Имя места, для которого открывается диалог.</param>
    /// <param name="defaultCommandParameters">Данные командной кнопки.</param>
    /// <param name="cancelCommandParameters">Данные кнопки отмены.</param>
    public static CustomDialogParameters CreateCritical
    (
        IViewModel content,
        string title,
        TrackingKey placement,
        CustomDialogButtonParameters defaultCommandParameters,
        CustomDialogButtonParameters cancelCommandParameters
    )
    {
        // Both flags true: cancel is shown and the dialog is critical.
        return new
        (
            content,
            title,
            placement,
            defaultCommandParameters,
            cancelCommandParameters,
            true,
            true
        );
    }
    /// <inheritdoc cref="object.ToString"/>
    public override string ToString()
    {
        // Overrides the record's generated ToString; nested button parameters print in their own
        // "{ ... }" form.
        var builder = new System.Text.StringBuilder();
        builder.Append(nameof(CustomDialogParameters));
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');

        return builder.ToString();
    }

    /// <summary>
    /// Protected virtual so that derived records can extend the output; it always returns true, so
    /// ToString adds a trailing space. Content is written last and is formatted through its own
    /// ToString.
    /// </summary>
    protected virtual bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append(nameof(Title));
        builder.Append(" = ");
        builder.Append(Title);
        builder.Append(", ");
        builder.Append(nameof(Placement));
        builder.Append(" = ");
        builder.Append(Placement);
        builder.Append(", ");
        builder.Append(nameof(DefaultCommandParameters));
        builder.Append(" = ");
        builder.Append(DefaultCommandParameters);
        builder.Append(", ");
        builder.Append(nameof(CancelCommandParameters));
        builder.Append(" = ");
        builder.Append(CancelCommandParameters);
        builder.Append(", ");
        builder.Append(nameof(ShowCancel));
        builder.Append(" = ");
        builder.Append(ShowCancel.ToString());
        builder.Append(", ");
        builder.Append(nameof(IsCriticalAction));
        builder.Append(" = ");
        builder.Append(IsCriticalAction.ToString());
        builder.Append(", ");
        builder.Append(nameof(Content));
        builder.Append(" = ");
        builder.Append(Content);
        return true;
    }
}
