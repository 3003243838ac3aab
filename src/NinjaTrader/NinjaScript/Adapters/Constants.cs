/*
 * Holds the integer, long and string codes the adapter uses as plain constants: price kinds, news
 * provider bit flags, numeric news ids, exchange codes, and instrument kinds with matching names.
 * Nothing is computed and there is no state. Every member is a compile-time const in an internal
 * static class, so its value is built into each caller in this assembly when that caller is
 * compiled. The groups share no type, so an int from one group can be passed where another is
 * expected without a compiler error.
 */
namespace NinjaTrader.NinjaScript.Adapters
{
internal static class Constants
{
    // --- Pricestring ---
    public const int Bezahlt = 0;
    /// <summary>
    /// Together with Bezahlt above, the price codes run 0, 1, 2 with no gaps. Bezahlt shares the
    /// value 0 with BoerseAlle, WPArtUnknown and NewsIdEmpty, so the number alone does not show
    /// which group it came from.
    /// </summary>
    public const int Brief = 1;
    public const int Geld = 2;

    // --- Newsprovider ---
    public const int UTNewsAdHoc = 0x0001;
    /// <summary>
    /// Each provider constant is a distinct single bit, from 0x0001 (bit 0) up to 0x20000000 (bit
    /// 29). Several can therefore be combined with | and tested with &amp;. For example,
    /// UTNewsAdHoc | UTNewsVWD is 0x0005, and (mask &amp; UTNewsVWD) != 0 detects the second flag.
    /// No flag is 0, so a mask of 0 has none set.
    /// </summary>
    public const int UTNewsTecDax = 0x0002;
    public const int UTNewsVWD = 0x0004;
    public const int UTNewsDJTrade = 0x0008;
    public const int UTNewsDeutschland = 0x0010;
    public const int UTNewsKompakt = 0x0020;
    public const int UTNewsLP = 0x0040;
    public const int UTNewsLimit = 0x0080;
    public const int UTNewsDPAAFXProFeed = 0x0100;
    public const int UTNewsDPAAFXOverview = 0x0200;
    public const int UTDJDax30 = 0x0400;
    public const int UTDJEurex = 0x0800;
    public const int UTDJFondsNews = 0x1000;
    public const int UTDJCommodities = 0x2000;
    public const int UTNewsDPAAFXAnalyser = 0x4000;
    public const int UTNewsDPAAFXKonjunktur = 0x8000;
    public const int UTDJAnleihen = 0x10000;
    public const int UTNewsGlobalService = 0x20000;
    public const int UTDJAustria = 0x40000;
    public const int UTDJEasternEurope = 0x80000;
    public const int UTNewsLPPapertrader = 0x100000;
    public const int UT_GOLDINVEST = 0x200000;
    public const int UTAnalystenTool = 0x400000;
    public const int UTDJFlashes = 0x800000;
    public const int UTNewsLimitZiel = 0x1000000;
    public const int UTNewsLimitStop = 0x2000000;
    public const int UTNewsLimitLine = 0x4000000;
    public const int UTDJSport = 0x8000000;
    public const int UTddp_dj = 0x10000000;
    /// <summary>
    /// Only bit 30 (0x40000000) is still free for another int flag. 0x80000000 is outside int's
    /// range and is not accepted as an int constant without an unchecked cast, so any further
    /// providers would need a wider type.
    /// </summary>
    public const int UTDJFXTrade = 0x20000000;

    /// <summary>
    /// NewsIdEmpty keeps 0 apart from the real ids, which run from 1 to 33 without gaps. Unlike the
    /// provider flags above, these are sequential values, not bits, so OR-ing two of them yields a
    /// different id rather than a set.
    /// </summary>
    public const long NewsIdEmpty = 0;

    public const long NewsIdDGAPAdoc = 1L;
    public const long NewsIdDowJonesTecDax = 2L;
    public const long NewsIdVWD = 3L;
    public const long NewsIdDowJonesTrade = 4L;
    public const long NewsIdDowJonesGerman = 5L;
    public const long NewsIdDowJonesGermanCompact = 6L;
    public const long NewsIdJalbeRa = 7L;
    public const long NewsIdLimitbenachrichtungen = 8L;
    public const long NewsIddpaAFXProFeed = 9L;
    public const long NewsIddpaAFXOverView = 10L;
    public const long NewsIdDJDax30 = 11L;
    public const long NewsIdDJEurex = 12L;
    public const long NewsIdDJFondsNews = 13L;
    public const long NewsIdDJCommodities = 14L;
    public const long NewsIddpaAFXAnalyser = 15L;
    public const long NewsIddpaAFXKonjunktur = 16L;
    public const long NewsIdDJAnleihen = 17L;
    public const long NewsIdDowJonesGlobal = 18L;
    public const long NewsIdDJAustria = 19L;
    public const long NewsIdDJEasternEurope = 20L;
    public const long NewsIdPapertrader = 21L;
    public const long NewsIdGOLDINVESTde = 22L;
    public const long NewsIdAnalystenTool = 23L;
    public const long NewsIdDJFlashes = 24L;
    public const long NewsIdLimitZiel = 25L;
    public const long NewsIdLimitStop = 26L;
    public const long NewsIdLimitLine = 27L;
    public const long NewsIdDJSport = 28L;
    public const long NewsIdddpdj = 29L;
    public const long NewsIdDJFXTrade = 30L;
    public const long NewsIdSwissResourceCapital = 31L;
    public const long NewsIdABM_BE = 32L;
    public const long NewsIdABM_NL = 33L;

    // --- Boerse ---
    public const int BoerseAlle = 0;
    /// <summary>
    /// Exchange codes are unique but neither contiguous nor in ascending order; the ICE entries at
    /// the end go 115, 131, 50, 48, 46. A new code therefore has to be checked against the whole
    /// list, not just the last value. BoerseAlle above is 0.
    /// </summary>
    public const int BoerseBLN = 1;
    public const int BoerseXetra = 9;
    public const int BoerseEurex = 10;
    public const int BoerseDublin = 11;
    public const int BoerseDukascopy = 12;
    public const int BoerseStoxxIndizes = 13;
    public const int BoerseNyseMKT = 16;
    public const int BoerseNyse = 17;
    public const int BoerseNasdaq = 18;
    public const int BoerseCME = 24;
    public const int BoerseCMEeMini = 25;
    public const int BoerseSwissExchange = 37;
    public const int BoerseNymex = 38;
    public const int BoerseNymet = 39;
    public const int BoerseComex = 40;
    public const int BoerseComet = 41;
    public const int BoerseNymexEmini = 43;
    public const int BoerseTokio = 65;
    public const int BoerseToronto = 68;
    public const int BoerseLondon = 69;
    public const int BoerseBHFForex = 71;
    public const int BoerseWestLBForex = 72;
    public const int BoerseWGZForex = 73;
    public const int BoerseForex = 74;
    public const int BoerseForexVwd = 76;
    public const int BoerseCanadianVentureExchange = 78;
    public const int BoerseTradeGate = 79;
    public const int BoerseSaoPaulo = 91;
    public const int BoerseEuronextFutures = 110;
    public const int BoerseGlobalIndexFeed = 112;
    public const int BoerseFXCM = 118;
    public const int BoerseOTCBB = 124;
    public const int BoerseWCE_ICE_Canada = 115;
    public const int BoerseIFLX_ICE_Europe_Agricultural = 131;
    public const int BoerseLB_ICE_Europe_Commodities = 50;
    public const int BoerseXLIF_ICE_Europe_Financial = 48;
    public const int BoerseCE_ICE_US = 46;

    /// <summary>
    /// Names exist for only four exchanges plus a default, and nothing here links a name to its
    /// numeric code.
    /// </summary>
    public const string strBoerseDefault = "Default";
    public const string strBoerseXetra = "Xetra";
    public const string strBoerseNyse = "NYSE";
    public const string strBoerseNasdaq = "NASDAQ";
    public const string strBoerseNyseMKT = "NYSE MKT";

    // --- WP ---
    public const int WPArtUnknown = 0;
    /// <summary>
    /// Instrument-kind codes run from 0 to 22, with 4, 7 and 11 unused. WPArtUnknown above takes 0.
    /// </summary>
    public const int WPArtAktien = 1;
    public const int WPArtOptionen = 2;
    public const int WPArtFutures = 3;
    public const int WPArtRenten = 5;
    public const int WPArtIndizes = 6;
    public const int WPArtOptionsscheine = 8;
    public const int WPArtFonds = 9;
    public const int WPArtDevisen = 10;
    public const int WPArtZertifikatDiscount = 12;
    public const int WPArtZertifikatIndex = 13;
    public const int WPArtZertifikatHebel = 14;
    public const int WPArtZertifikatSonstige = 15;
    public const int WPArtAktienAnleihe = 16;
    public const int WPArtRohstoffe = 17;
    public const int WPARTBonusZertifikat = 18;
    public const int WPARTExpressZertifikat = 19;
    public const int WPARTSprintZertifikat = 20;
    public const int WPARTProtectionZertifikat = 21;
    public const int WPARTGarantieZertifikat = 22;

    /// <summary>
    /// Each name string is its constant's name with the strWPArt or strWPART prefix removed, one
    /// for each of the 20 codes above. The pairing is by name only: no table or switch here ties 10
    /// to "Devisen", so a renamed or added kind needs both its code and its string kept in step by
    /// hand.
    /// </summary>
    public const string strWPArtUnknown = "Unknown";
    public const string strWPArtAktien = "Aktien";
    public const string strWPArtOptionen = "Optionen";
    public const string strWPArtFutures = "Futures";
    public const string strWPArtRenten = "Renten";
    public const string strWPArtIndizes = "Indizes";
    public const string strWPArtOptionsscheine = "Optionsscheine";
    public const string strWPArtFonds = "Fonds";
    public const string strWPArtDevisen = "Devisen";
    public const string strWPArtZertifikatDiscount = "ZertifikatDiscount";
    public const string strWPArtZertifikatIndex = "ZertifikatIndex";
    public const string strWPArtZertifikatHebel = "ZertifikatHebel";
    public const string strWPArtZertifikatSonstige = "ZertifikatSonstige";
    public const string strWPArtAktienAnleihe = "AktienAnleihe";
    public const string strWPArtRohstoffe = "Rohstoffe";
    public const string strWPARTBonusZertifikat = "BonusZertifikat";
    public const string strWPARTExpressZertifikat = "ExpressZertifikat";
    public const string strWPARTSprintZertifikat = "SprintZertifikat";
    public const string strWPARTProtectionZertifikat = "ProtectionZertifikat";
    public const string strWPARTGarantieZertifikat = "GarantieZertifikat";
}
}
