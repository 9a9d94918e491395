/*
 * Defines enumerations for entity processing states, export modes, interval comparison outcomes
 * and platform kind, several carrying System.ComponentModel Description attributes with display
 * text.
 */
using Mivivik.Helpers;
using System;

namespace Mivivik.Enumerations
{
  /// <summary>
  /// Values are explicit, sparse and out of declaration order, so stored integers stay stable if
  /// members are reordered; new members need unused numbers.
  /// </summary>
  public enum EntityState : int
  {
    [System.ComponentModel.Description("Chybně odeslané")]
    PreparedToSend = 4,
    [System.ComponentModel.Description("Nové")]
    New = 2,
    [System.ComponentModel.Description("Upraveno")]
    Edited = 3,
    [System.ComponentModel.Description("Pozastaveno")]
    Paused = 7,

    [System.ComponentModel.Description("Odesláno")]
    SendToServer = 10,

    [System.ComponentModel.Description("Neznámý")]
    Unknown = 11,
    [System.ComponentModel.Description("Přijato serverem ke zpracování")]
    AcceptedByServer = 12,
    [System.ComponentModel.Description("Uloženo v systému ")]
    ProcessingByServer = 14,
    [System.ComponentModel.Description("Zpracováno serverem")]
    ProcessedByServer = 20
  }

  /// <summary>
  /// SendToServerAndReport equals 0x03, so a HasFlag check for either single mode is true for it.
  /// </summary>
  [Flags]
  public enum ExportType
  {
    [System.ComponentModel.Description("Odeslání objednávek")]
    SendToServer = 0x01,
    [System.ComponentModel.Description("Uložit report")]
    Report = 0x02,
    [System.ComponentModel.Description("Odeslání objednávek a uložení reportu")]
    SendToServerAndReport = SendToServer | Report

  }

  public enum IntervalComparisionResult
  {
    Before,
    In,
    After
  }

  public enum Platform
  {
    PDA,
    PC
  }

}
