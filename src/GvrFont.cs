/*
 * Defines a language enumeration and a serializable struct that pairs a language with a Font,
 * where the struct uses Unity's SystemLanguage rather than the enumeration declared here.
 */
using System;
using UnityEngine;

public enum CardboardLanguage {
  Arabic,
  Bulgarian,
  Catalan,
  Chinese_Simplified,
  Chinese_Traditional,
  Croatian,
  Czech,
  Danish,
  Dutch,
  English,
  Farsi,
  Finnish,
  Filipino,
  French,
  German,
  Greek,
  Hebrew,
  Hindi,
  Hungarian,
  Indonesian,
  Italian,
  Japanese,
  Korean,
  Lithuanian,
  Latvian,
  Norwegian,
  Polish,
  Portuguese,
  Romanian,
  Russian,
  Serbian,
  Slovak,
  Slovenian,
  Spanish,
  Swedish,
  Thai,
  Turkish,
  Ukrainian,
  Vietnamese,
};

/// <summary>
/// Serializable lets Unity save this pair and show it in inspector fields.
/// </summary>
[Serializable]
public struct FontLangauge {
  public SystemLanguage language;
  public Font font;
}
