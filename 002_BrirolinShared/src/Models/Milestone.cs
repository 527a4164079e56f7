using System;

namespace Brirolin.Shared.Models
{
  /// <summary>
  /// Describes an upgrade step: a version number, the action that performs it, and the rule
  /// delegates for it, with text for display.
  /// </summary>
  public class Milestone
  {
    public const int VersionNotSet = -1;

    public readonly int Version;
    public readonly Action PerformUpgrade;
    public readonly Func<bool>[] Rules;

    public string Title { get; set; }
    public string Message { get; set; }
    public string Icon { get; set; }

    public Milestone(int version, Action performUpgrade, params Func<bool>[] rules)
    {
      Version = version;
      PerformUpgrade = performUpgrade;
      Rules = rules;
      // Throws ArgumentNullException when null is passed explicitly for rules. Passing no rules
      // gives an empty array.
      if (Rules == null)
        throw new ArgumentNullException(nameof(rules));
    }
  }

}
