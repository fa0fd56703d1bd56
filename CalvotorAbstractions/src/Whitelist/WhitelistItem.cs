/*
 * Immutable whitelist entry holding a pattern, a type and a hidden flag; record equality compares
 * those three fields, and ToString prints them in record style.
 */
using System;
using System.Text;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Whitelist
{
  public sealed record WhitelistItem
  {
    private readonly string m_pattern;
    private readonly WhitelistItemType m_type;
    private readonly Boolean m_isHidden;

    public WhitelistItem(String pattern, WhitelistItemType type, Boolean isHidden)
    {
      m_pattern  = Check.NotEmpty(pattern, nameof(pattern));
      m_type     = type;
      m_isHidden = isHidden;
    }

    public String Pattern => m_pattern;

    public WhitelistItemType Type => m_type;

    public Boolean IsHidden => m_isHidden;

    public override String ToString()
    {
      var sb = new StringBuilder();
      sb.Append(value: $"{nameof(WhitelistItem)} {{ ");
      // PrintMembers always returns true, so a space always goes before the closing brace, giving
      // text such as WhitelistItem { Pattern = p, Type = t, IsHidden = False }.
      if (PrintMembers(builder: sb))
        sb.Append(value: ' ');

      sb.Append(value: $"}}");
      return sb.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
      // Throws InsufficientExecutionStackException when the stack is nearly exhausted, before any
      // text is appended.
      System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
      builder.Append(value: $"{nameof(Pattern)} = {Pattern}");
      builder.Append(value: $", {nameof(Type)} = {Type}");
      builder.Append(value: $", {nameof(IsHidden)} = {IsHidden}");
      return true;
    }
  }
}
