/*
 * Names the integer values that DaxToken.Type can hold, so callers can compare a token's Type
 * against a named constant. Values 1 to 155 are the lexer's own token types, which the constructor
 * copies straight from the ANTLR token. Values from 1002 upward are 1000 plus a DaxFunction value,
 * and a token gets one only when legacy types are off, its lexer type is above Z__LASTPROPERTY__,
 * and DaxFunctionExtensions.TryGetFunction succeeds. The unused span between 155 and 1000 keeps
 * the two ranges apart, and ToString relies on that gap to choose between the enum name and the
 * lexer vocabulary name.
 */
namespace Dax.Analyzer
{
	public partial class DaxToken
	{
        /// <summary>
        /// Whether a token is treated as a comment or whitespace is not decided by these three
        /// values. CommentOrWhitespace is set from the token's channel (COMMENTS_CHANNEL or
        /// Hidden), and Prev and Next skip tokens based on that flag. A token of type 3 that sits
        /// on the default channel would therefore not be skipped.
        /// </summary>
        public const int SINGLE_LINE_COMMENT = 1;
        public const int DELIMITED_COMMENT = 2;
        public const int WHITESPACES = 3;
        public const int DATATABLE = 4;
        /// <summary>
        /// Z__FIRSTKEYWORD__ (5) and Z__LASTKEYWORD__ (100) enclose the constants 6 to 99. Because
        /// the markers use type numbers of their own, the first constant after a marker starts one
        /// higher; for example, MPARAMETER is 6, not 5. DaxToken's constructor reads neither
        /// keyword marker.
        /// </summary>
        public const int Z__FIRSTKEYWORD__ = 5;
        public const int MPARAMETER = 6;
        /// <summary>
        /// These are C# const fields, so their values are copied into each calling assembly when it
        /// is compiled. If a value here is renumbered, an assembly built against the old number
        /// keeps comparing with it until that assembly is recompiled.
        /// </summary>
        public const int DDL_MEASURE = 7;
        public const int DDL_COLUMN = 8;
        public const int DDL_TABLE = 9;
        public const int DDL_CALCGROUP = 10;
        public const int DDL_CALCITEM = 11;
        public const int DDL_FUNCTION = 12;
        public const int DETAILROWS = 13;
        public const int DEFINE = 14;
        public const int EVALUATE = 15;
        public const int ORDER = 16;
        public const int BY = 17;
        public const int START = 18;
        public const int AT = 19;
        public const int RETURN = 20;
        public const int VAR = 21;
        public const int NOT = 22;
        public const int IN = 23;
        public const int ASC = 24;
        public const int DESC = 25;
        public const int SKIP_ = 26;
        public const int DENSE = 27;
        public const int BLANK = 28;
        public const int BLANKS = 29;
        public const int SECOND = 30;
        public const int MINUTE = 31;
        public const int HOUR = 32;
        public const int DAY = 33;
        public const int MONTH = 34;
        public const int QUARTER = 35;
        public const int YEAR = 36;
        public const int WEEK = 37;
        public const int BOTH = 38;
        public const int NONE = 39;
        public const int ONEWAY = 40;
        public const int ONEWAYRIGHTFILTERSLEFT = 41;
        public const int ONEWAYLEFTFILTERSRIGHT = 42;
        public const int CURRENCY = 43;
        public const int INTEGER = 44;
        public const int DOUBLE = 45;
        public const int STRING = 46;
        public const int BOOLEAN = 47;
        public const int DATETIME = 48;
        public const int VARIANT = 49;
        public const int TEXT = 50;
        public const int ALPHABETICAL = 51;
        public const int KEEP = 52;
        public const int FIRST = 53;
        public const int LAST = 54;
        public const int DEFAULT = 55;
        /// <summary>
        /// TRUE is 56, which is not above Z__LASTPROPERTY__ (118). A token of this type therefore
        /// never goes through TryGetFunction and keeps type 56 whether useLegacyTypes is true or
        /// false.
        /// </summary>
        public const int TRUE = 56;
        public const int FALSE = 57;
        public const int ABS = 58;
        public const int REL = 59;
        public const int WITH = 60;
        public const int VISUAL = 61;
        public const int SHAPE = 62;
        public const int AXIS = 63;
        public const int ROWS = 64;
        public const int COLUMNS = 65;
        public const int GROUP = 66;
        public const int TOTAL = 67;
        public const int DENSIFY = 68;
        public const int HIGHESTPARENT = 69;
        public const int LOWESTPARENT = 70;
        public const int ANYVAL = 71;
        public const int SCALAR = 72;
        public const int ANYREF = 73;
        public const int COLUMNREF = 74;
        public const int TABLEREF = 75;
        public const int MEASUREREF = 76;
        public const int CALENDARREF = 77;
        public const int INT64 = 78;
        public const int DECIMAL = 79;
        public const int NUMERIC = 80;
        public const int LOGICAL = 81;
        public const int EXPR = 82;
        public const int VAL = 83;
        public const int EXTENDING = 84;
        public const int PRECISE = 85;
        public const int ENDALIGNED = 86;
        public const int ANCHORED = 87;
        public const int CALENDAR = 88;
        public const int FULL = 89;
        public const int SELF = 90;
        public const int PARENT = 91;
        public const int ESCAPED = 92;
        public const int UNESCAPED = 93;
        public const int MINIMALLYESCAPED = 94;
        public const int EXPLICIT = 95;
        public const int INFERRED = 96;
        public const int TEXTMATCHING = 97;
        public const int FUZZYMATCHING = 98;
        public const int PHRASEMATCHING = 99;
        /// <summary>
        /// Z__LASTKEYWORD__ (100) is followed directly by Z__FIRSTPROPERTY__ (101), so the property
        /// constants begin at 102. Apart from the two markers, no value separates the keyword group
        /// from the property group.
        /// </summary>
        public const int Z__LASTKEYWORD__ = 100;
        public const int Z__FIRSTPROPERTY__ = 101;
        public const int DISPLAYFOLDER = 102;
        public const int FORMATSTRING = 103;
        public const int DESCRIPTION = 104;
        public const int VISIBLE = 105;
        public const int DATATYPE = 106;
        public const int KPISTATUSEXPRESSION = 107;
        public const int KPISTATUSDESCRIPTION = 108;
        public const int KPISTATUSGRAPHIC = 109;
        public const int KPITRENDEXPRESSION = 110;
        public const int KPITRENDDESCRIPTION = 111;
        public const int KPITRENDGRAPHIC = 112;
        public const int KPITARGETEXPRESSION = 113;
        public const int KPITARGETDESCRIPTION = 114;
        public const int KPITARGETFORMATSTRING = 115;
        public const int PRECEDENCE = 116;
        public const int ORDINAL = 117;
        /// <summary>
        /// The constructor uses this value as its remapping threshold: only lexer types strictly
        /// greater than 118 are passed to DaxFunctionExtensions.TryGetFunction. A token of type 118
        /// or lower keeps its lexer number. A token of type 126 keeps 126 unless the lookup returns
        /// a function; in that case its type becomes 1000 plus that function's integer value.
        /// Changing this constant changes which lexer types are eligible for remapping.
        /// </summary>
        public const int Z__LASTPROPERTY__ = 118;
        /// <summary>
        /// At 119, DATE_LITERAL is the first value above the threshold. From here through
        /// UNKNOWN_CHAR (155), every type is passed to the function lookup when legacy types are
        /// off. Whether a given token is remapped depends only on what TryGetFunction returns for
        /// that token.
        /// </summary>
        public const int DATE_LITERAL = 119;
        public const int INTEGER_LITERAL = 120;
        public const int REAL_LITERAL = 121;
        public const int STRING_LITERAL = 122;
        public const int TABLE = 123;
        public const int COLUMN_OR_MEASURE = 124;
        public const int TABLE_OR_VARIABLE = 125;
        public const int OTHER_IDENTIFIER = 126;
        public const int OPEN_CURLY = 127;
        public const int CLOSE_CURLY = 128;
        public const int OPEN_PARENS = 129;
        public const int CLOSE_PARENS = 130;
        public const int COMMA = 131;
        /// <summary>
        /// Z__FIRSTOPERATOR__ (132) and Z__LASTOPERATOR__ (148) enclose the fifteen constants 133
        /// to 147. A test that is strictly between the two markers covers exactly those values. A
        /// token whose type was remapped into the 1000-plus range no longer falls inside that test.
        /// </summary>
        public const int Z__FIRSTOPERATOR__ = 132;
        public const int PLUS = 133;
        public const int MINUS = 134;
        public const int STAR = 135;
        public const int DIV = 136;
        public const int CARET = 137;
        public const int AMP = 138;
        public const int STRICTEQ = 139;
        public const int EQ = 140;
        public const int LT = 141;
        public const int GT = 142;
        /// <summary>
        /// OP_AND (143) and the function constant AND (1020) are different numbers, and so are
        /// OP_OR (144) and OR (1334). A check for one of a pair never matches a token that carries
        /// the other. Which number a token ends up with depends on its lexer type and on the result
        /// of TryGetFunction.
        /// </summary>
        public const int OP_AND = 143;
        public const int OP_OR = 144;
        public const int OP_NE = 145;
        public const int OP_LE = 146;
        public const int OP_GE = 147;
        public const int Z__LASTOPERATOR__ = 148;
        /// <summary>
        /// For any Type below 1000, ToString gets its name from
        /// DaxLexer.DefaultVocabulary.GetSymbolicName(Type). The printed name therefore comes from
        /// the lexer, not from the names of the constants declared here.
        /// </summary>
        public const int DOT = 149;
        public const int LAMBDA = 150;
        public const int COLON = 151;
        /// <summary>
        /// Values 152 to 155 are the highest in the lexer range. Each is still above 118, so these
        /// tokens also go through the function lookup, and each keeps its own number when that
        /// lookup returns false.
        /// </summary>
        public const int UNTERMINATED_STRING = 152;
        public const int UNTERMINATED_COLREF = 153;
        public const int UNTERMINATED_TABLEREF = 154;
        public const int UNKNOWN_CHAR = 155;
        /// <summary>
        /// Function constants follow the rule Type = 1000 + (int)function. For example, 1002 is
        /// produced when TryGetFunction returns a DaxFunction whose integer value is 2, and
        /// ToString then names it with Enum.GetName(typeof(DaxFunction), 2). No constant uses 1000
        /// or 1001.
        /// </summary>
        public const int ACCRINT = 1002;
        public const int ACCRINTM = 1003;
        /// <summary>
        /// When the constructor is called with useLegacyTypes set to true, Type is the raw lexer
        /// number even for function tokens. In that case none of the 1000-plus constants can match,
        /// so comparisons against them only work for tokens built with the default setting of
        /// false.
        /// </summary>
        public const int ACOS = 1004;
        public const int ACOSH = 1005;
        public const int ACOT = 1006;
        public const int ACOTH = 1007;
        public const int ADDCOLUMNS = 1008;
        public const int ADDMISSINGITEMS = 1009;
        public const int ALL = 1010;
        public const int ALLCROSSFILTERED = 1011;
        public const int ALLEXCEPT = 1012;
        public const int ALLNOBLANKROW = 1013;
        public const int ALLSELECTED = 1014;
        public const int ALLSELECTEDAPPLY = 1015;
        public const int ALLSELECTEDREMOVE = 1016;
        public const int ALWAYSAPPLY = 1017;
        public const int AMORDEGRC = 1018;
        public const int AMORLINC = 1019;
        public const int AND = 1020;
        public const int APPROXIMATEDISTINCTCOUNT = 1021;
        public const int ASIN = 1022;
        public const int ASINH = 1023;
        public const int ATAN = 1024;
        public const int ATANH = 1025;
        public const int AVERAGE = 1026;
        public const int AVERAGEA = 1027;
        public const int AVERAGEX = 1028;
        public const int BETADIST = 1029;
        public const int BETAINV = 1030;
        public const int BITAND = 1031;
        public const int BITLSHIFT = 1032;
        public const int BITOR = 1033;
        public const int BITRSHIFT = 1034;
        public const int BITXOR = 1035;
        /// <summary>
        /// The numbering skips 1036 just before this line. If TryGetFunction returned a function
        /// whose value is 36, that token's Type would be 1036 and no constant here would equal it.
        /// ToString would still print a name from the enum if the enum defines one for that value.
        /// </summary>
        public const int CALCULATE = 1037;
        public const int CALCULATETABLE = 1038;
        /// <summary>
        /// The numbering also skips 1039. The other skipped values in this list are 1086, 1089,
        /// 1100, 1105, 1134, 1139, 1159, 1272, 1298, 1301, 1366, 1399, 1456 and 1481. A range test
        /// over function constants therefore cannot assume that every number in the range has a
        /// named constant.
        /// </summary>
        public const int CALENDARAUTO = 1040;
        public const int CEILING = 1041;
        public const int CHISQDIST = 1042;
        public const int CHISQDISTRT = 1043;
        public const int CHISQINV = 1044;
        public const int CHISQINVRT = 1045;
        public const int CLOSINGBALANCEMONTH = 1046;
        public const int CLOSINGBALANCEQUARTER = 1047;
        public const int CLOSINGBALANCEWEEK = 1048;
        public const int CLOSINGBALANCEYEAR = 1049;
        public const int COALESCE = 1050;
        public const int COLLAPSE = 1051;
        public const int COLLAPSEALL = 1052;
        public const int COLUMNSTATISTICS = 1053;
        public const int COMBIN = 1054;
        public const int COMBINA = 1055;
        public const int COMBINEVALUES = 1056;
        public const int CONCATENATE = 1057;
        public const int CONCATENATEX = 1058;
        public const int CONFIDENCENORM = 1059;
        public const int CONFIDENCET = 1060;
        public const int CONTAINS = 1061;
        public const int CONTAINSROW = 1062;
        public const int CONTAINSSTRING = 1063;
        public const int CONTAINSSTRINGEXACT = 1064;
        public const int CONVERT = 1065;
        public const int COS = 1066;
        public const int COSH = 1067;
		public const int COT = 1068;
		public const int COTH = 1069;
		public const int COUNT = 1070;
		public const int COUNTA = 1071;
		public const int COUNTAX = 1072;
		public const int COUNTBLANK = 1073;
		public const int COUNTROWS = 1074;
		public const int COUNTX = 1075;
		public const int COUPDAYBS = 1076;
		public const int COUPDAYS = 1077;
		public const int COUPDAYSNC = 1078;
		public const int COUPNCD = 1079;
		public const int COUPNUM = 1080;
		public const int COUPPCD = 1081;
		public const int CROSSFILTER = 1082;
		public const int CROSSJOIN = 1083;
		public const int CUMIPMT = 1084;
		public const int CUMPRINC = 1085;
		public const int CURRENTGROUP = 1087;
		public const int CUSTOMDATA = 1088;
		/// <summary>
		/// DATE (1090), DATE_LITERAL (119) and DATETIME (48) are three unrelated values. Of the
		/// three, only 1090 comes from function remapping, so a check for one of them says nothing
		/// about tokens typed as either of the others.
		/// </summary>
		public const int DATE = 1090;
		public const int DATEADD = 1091;
		public const int DATEDIFF = 1092;
		public const int DATESBETWEEN = 1093;
		public const int DATESINPERIOD = 1094;
		public const int DATESMTD = 1095;
		public const int DATESQTD = 1096;
		public const int DATESWTD = 1097;
		public const int DATESYTD = 1098;
		public const int DATEVALUE = 1099;
		public const int DB = 1101;
		public const int DDB = 1102;
		public const int DEGREES = 1103;
		public const int DEPENDON = 1104;
		public const int DISC = 1106;
		public const int DISTINCT = 1107;
		public const int DISTINCTCOUNT = 1108;
		public const int DISTINCTCOUNTNOBLANK = 1109;
		public const int DIVIDE = 1110;
		public const int DOLLARDE = 1111;
		public const int DOLLARFR = 1112;
		public const int DURATION = 1113;
		public const int EARLIER = 1114;
		public const int EARLIEST = 1115;
		public const int EDATE = 1116;
		public const int EFFECT = 1117;
		public const int ENDOFMONTH = 1118;
		public const int ENDOFQUARTER = 1119;
		public const int ENDOFWEEK = 1120;
		public const int ENDOFYEAR = 1121;
		public const int EOMONTH = 1122;
		public const int ERROR = 1123;
		public const int EVALUATEANDLOG = 1124;
		public const int EVEN = 1125;
		public const int EXACT = 1126;
		public const int EXCEPT = 1127;
		public const int EXP = 1128;
		public const int EXPAND = 1129;
		public const int EXPANDALL = 1130;
		public const int EXPONDIST = 1131;
		public const int EXTERNALMEASURE = 1132;
		public const int FACT = 1133;
		public const int FILTER = 1135;
		public const int FILTERCLUSTER = 1136;
		public const int FILTERS = 1137;
		public const int FIND = 1138;
		public const int FIRSTDATE = 1140;
		public const int FIRSTNONBLANK = 1141;
		public const int FIRSTNONBLANKVALUE = 1142;
		public const int FIXED = 1143;
		public const int FLOOR = 1144;
		public const int FORMAT = 1145;
		public const int FV = 1146;
		public const int GCD = 1147;
		public const int GENERATE = 1148;
		public const int GENERATEALL = 1149;
		public const int GENERATESERIES = 1150;
		public const int GEOMEAN = 1151;
		public const int GEOMEANX = 1152;
		public const int GROUPBY = 1153;
		public const int GROUPCROSSAPPLY = 1154;
		public const int GROUPCROSSAPPLYTABLE = 1155;
		public const int HASH = 1156;
		public const int HASONEFILTER = 1157;
		public const int HASONEVALUE = 1158;
		public const int IF = 1160;
		public const int IFEAGER = 1161;
		public const int IFERROR = 1162;
		public const int IGNORE = 1163;
		public const int INDEX = 1164;
		/// <summary>
		/// The constants from 1165 through 1236 run with no skipped value. A check bounded by this
		/// constant and INFOVIEWTABLES therefore covers exactly the names declared between them.
		/// </summary>
		public const int INFOALTERNATEOFDEFINITIONS = 1165;
		public const int INFOANNOTATIONS = 1166;
		public const int INFOATTRIBUTEHIERARCHIES = 1167;
		public const int INFOATTRIBUTEHIERARCHYSTORAGES = 1168;
		public const int INFOCALCDEPENDENCY = 1169;
		public const int INFOCALCULATIONGROUPS = 1170;
		public const int INFOCALCULATIONITEMS = 1171;
		public const int INFOCALENDARCOLUMNGROUPS = 1172;
		public const int INFOCALENDARCOLUMNREFERENCES = 1173;
		public const int INFOCALENDARS = 1174;
		public const int INFOCATALOGS = 1175;
		public const int INFOCHANGEDPROPERTIES = 1176;
		public const int INFOCOLUMNPARTITIONSTORAGES = 1177;
		public const int INFOCOLUMNPERMISSIONS = 1178;
		public const int INFOCOLUMNS = 1179;
		public const int INFOCOLUMNSTORAGES = 1180;
		public const int INFOCSDLMETADATA = 1181;
		public const int INFOCULTURES = 1182;
		public const int INFODATACOVERAGEDEFINITIONS = 1183;
		public const int INFODATASOURCES = 1184;
		public const int INFODELTATABLEMETADATASTORAGES = 1185;
		public const int INFODEPENDENCIES = 1186;
		public const int INFODETAILROWSDEFINITIONS = 1187;
		public const int INFODICTIONARYSTORAGES = 1188;
		public const int INFOEXCLUDEDARTIFACTS = 1189;
		public const int INFOEXPRESSIONS = 1190;
		public const int INFOEXTENDEDPROPERTIES = 1191;
		public const int INFOFORMATSTRINGDEFINITIONS = 1192;
		public const int INFOFUNCTIONS = 1193;
		public const int INFOGENERALSEGMENTMAPSEGMENTMETADATASTORAGES = 1194;
		public const int INFOGROUPBYCOLUMNS = 1195;
		public const int INFOHIERARCHIES = 1196;
		public const int INFOHIERARCHYSTORAGES = 1197;
		public const int INFOKPIS = 1198;
		public const int INFOLEVELS = 1199;
		public const int INFOLINGUISTICMETADATA = 1200;
		public const int INFOMEASURES = 1201;
		public const int INFOMODEL = 1202;
		public const int INFOOBJECTTRANSLATIONS = 1203;
		public const int INFOPARQUETFILESTORAGES = 1204;
		public const int INFOPARTITIONS = 1205;
		public const int INFOPARTITIONSTORAGES = 1206;
		public const int INFOPERSPECTIVECOLUMNS = 1207;
		public const int INFOPERSPECTIVEHIERARCHIES = 1208;
		public const int INFOPERSPECTIVEMEASURES = 1209;
		public const int INFOPERSPECTIVES = 1210;
		public const int INFOPERSPECTIVETABLES = 1211;
		public const int INFOPROPERTIES = 1212;
		public const int INFOQUERYGROUPS = 1213;
		public const int INFOREFRESHPOLICIES = 1214;
		public const int INFORELATEDCOLUMNDETAILS = 1215;
		public const int INFORELATIONSHIPINDEXSTORAGES = 1216;
		public const int INFORELATIONSHIPS = 1217;
		public const int INFORELATIONSHIPSTORAGES = 1218;
		public const int INFOROLEMEMBERSHIPS = 1219;
		public const int INFOROLES = 1220;
		public const int INFOSEGMENTMAPSTORAGES = 1221;
		public const int INFOSEGMENTSTORAGES = 1222;
		public const int INFOSTORAGEFILES = 1223;
		public const int INFOSTORAGEFOLDERS = 1224;
		public const int INFOSTORAGETABLECOLUMNS = 1225;
		public const int INFOSTORAGETABLECOLUMNSEGMENTS = 1226;
		public const int INFOSTORAGETABLES = 1227;
		public const int INFOTABLEPERMISSIONS = 1228;
		public const int INFOTABLES = 1229;
		public const int INFOTABLESTORAGES = 1230;
		public const int INFOUSERDEFINEDFUNCTIONS = 1231;
		public const int INFOVARIATIONS = 1232;
		public const int INFOVIEWCOLUMNS = 1233;
		public const int INFOVIEWMEASURES = 1234;
		public const int INFOVIEWRELATIONSHIPS = 1235;
		public const int INFOVIEWTABLES = 1236;
		public const int INT = 1237;
		public const int INTERSECT = 1238;
		public const int INTRATE = 1239;
		public const int IPMT = 1240;
		public const int ISAFTER = 1241;
		public const int ISATLEVEL = 1242;
		public const int ISBLANK = 1243;
		public const int ISBOOLEAN = 1244;
		public const int ISCROSSFILTERED = 1245;
		public const int ISCURRENCY = 1246;
		public const int ISDATETIME = 1247;
		public const int ISDECIMAL = 1248;
		public const int ISDOUBLE = 1249;
		public const int ISEMPTY = 1250;
		public const int ISERROR = 1251;
		public const int ISEVEN = 1252;
		public const int ISFILTERED = 1253;
		public const int ISINSCOPE = 1254;
		public const int ISINT64 = 1255;
		public const int ISINTEGER = 1256;
		public const int ISLOGICAL = 1257;
		public const int ISNONTEXT = 1258;
		public const int ISNUMBER = 1259;
		public const int ISNUMERIC = 1260;
		public const int ISOCEILING = 1261;
		public const int ISODD = 1262;
		public const int ISONORAFTER = 1263;
		public const int ISPMT = 1264;
		public const int ISSELECTEDMEASURE = 1265;
		public const int ISSTRING = 1266;
		public const int ISSUBTOTAL = 1267;
		public const int ISTEXT = 1268;
		public const int KEEPFILTERS = 1269;
		public const int KEYWORDMATCH = 1270;
		public const int KMEANSCLUSTERING = 1271;
		/// <summary>
		/// LASTDATE (1273) comes only from remapping a lexer type above 118. LAST (54) is at or
		/// below the threshold and never gets remapped, so a token carries one of these two values
		/// but never both.
		/// </summary>
		public const int LASTDATE = 1273;
		public const int LASTNONBLANK = 1274;
		public const int LASTNONBLANKVALUE = 1275;
		public const int LCM = 1276;
		public const int LEFT = 1277;
		public const int LEN = 1278;
		public const int LINEST = 1279;
		public const int LINESTX = 1280;
		public const int LN = 1281;
		public const int LOG = 1282;
		public const int LOG10 = 1283;
		public const int LOOKUP = 1284;
		public const int LOOKUPVALUE = 1285;
		public const int LOOKUPWITHTOTALS = 1286;
		public const int LOWER = 1287;
		public const int MATCHBY = 1288;
		public const int MAX = 1289;
		public const int MAXA = 1290;
		public const int MAXX = 1291;
		public const int MDURATION = 1292;
		public const int MEDIAN = 1293;
		public const int MEDIANX = 1294;
		public const int MID = 1295;
		public const int MIN = 1296;
		public const int MINA = 1297;
		/// <summary>
		/// 1298 is skipped between MINA (1297) and MINX (1299), so MINX is two above MINA rather
		/// than one.
		/// </summary>
		public const int MINX = 1299;
		public const int MOD = 1300;
		public const int MOVINGAVERAGE = 1302;
		public const int MROUND = 1303;
		public const int NAMEOF = 1304;
		public const int NATURALINNERJOIN = 1305;
		public const int NATURALJOINUSAGE = 1306;
		public const int NATURALLEFTOUTERJOIN = 1307;
		public const int NETWORKDAYS = 1308;
		public const int NEXT = 1309;
		public const int NEXTDAY = 1310;
		public const int NEXTMONTH = 1311;
		public const int NEXTQUARTER = 1312;
		public const int NEXTWEEK = 1313;
		public const int NEXTYEAR = 1314;
		public const int NOMINAL = 1315;
		public const int NONFILTER = 1316;
		public const int NONVISUAL = 1317;
		public const int NORMDIST = 1318;
		public const int NORMINV = 1319;
		public const int NORMSDIST = 1320;
		public const int NORMSINV = 1321;
		public const int NOW = 1322;
		public const int NPER = 1323;
		public const int ODD = 1324;
		public const int ODDFPRICE = 1325;
		public const int ODDFYIELD = 1326;
		public const int ODDLPRICE = 1327;
		public const int ODDLYIELD = 1328;
		public const int OFFSET = 1329;
		public const int OPENINGBALANCEMONTH = 1330;
		public const int OPENINGBALANCEQUARTER = 1331;
		public const int OPENINGBALANCEWEEK = 1332;
		public const int OPENINGBALANCEYEAR = 1333;
		public const int OR = 1334;
		public const int ORDERBY = 1335;
		public const int PARALLELPERIOD = 1336;
		public const int PARTITIONBY = 1337;
		public const int PATH = 1338;
		public const int PATHCONTAINS = 1339;
		public const int PATHITEM = 1340;
		public const int PATHITEMREVERSE = 1341;
		public const int PATHLENGTH = 1342;
		public const int PDURATION = 1343;
		public const int PERCENTILEEXC = 1344;
		public const int PERCENTILEINC = 1345;
		public const int PERCENTILEXEXC = 1346;
		public const int PERCENTILEXINC = 1347;
		public const int PERMUT = 1348;
		public const int PI = 1349;
		public const int PMT = 1350;
		public const int POISSONDIST = 1351;
		public const int POWER = 1352;
		public const int PPMT = 1353;
		public const int PREVIOUS = 1354;
		public const int PREVIOUSDAY = 1355;
		public const int PREVIOUSMONTH = 1356;
		public const int PREVIOUSQUARTER = 1357;
		public const int PREVIOUSWEEK = 1358;
		public const int PREVIOUSYEAR = 1359;
		public const int PRICE = 1360;
		public const int PRICEDISC = 1361;
		public const int PRICEMAT = 1362;
		public const int PRODUCT = 1363;
		public const int PRODUCTX = 1364;
		public const int PV = 1365;
		public const int QUOTIENT = 1367;
		public const int RADIANS = 1368;
		public const int RAND = 1369;
		public const int RANDBETWEEN = 1370;
		public const int RANGE = 1371;
		public const int RANK = 1372;
		public const int RANKEQ = 1373;
		public const int RANKX = 1374;
		public const int RATE = 1375;
		public const int RECEIVED = 1376;
		public const int RELATED = 1377;
		public const int RELATEDTABLE = 1378;
		public const int REMOVEFILTERS = 1379;
		public const int REPLACE = 1380;
		public const int REPT = 1381;
		public const int RIGHT = 1382;
		public const int ROLLUP = 1383;
		public const int ROLLUPADDISSUBTOTAL = 1384;
		public const int ROLLUPGROUP = 1385;
		public const int ROLLUPISSUBTOTAL = 1386;
		public const int ROUND = 1387;
		public const int ROUNDDOWN = 1388;
		public const int ROUNDUP = 1389;
		public const int ROW = 1390;
		public const int ROWNUMBER = 1391;
		public const int RRI = 1392;
		public const int RUNNINGSUM = 1393;
		public const int SAMEPERIODLASTYEAR = 1394;
		public const int SAMPLE = 1395;
		public const int SAMPLEAXISWITHLOCALMINMAX = 1396;
		public const int SAMPLECARTESIANPOINTSBYCOVER = 1397;
		public const int SEARCH = 1398;
		public const int SELECTCOLUMNS = 1400;
		public const int SELECTEDMEASURE = 1401;
		public const int SELECTEDMEASUREFORMATSTRING = 1402;
		public const int SELECTEDMEASURENAME = 1403;
		public const int SELECTEDVALUE = 1404;
		public const int SHADOWCLUSTER = 1405;
		public const int SIGN = 1406;
		public const int SIN = 1407;
		public const int SINH = 1408;
		public const int SLN = 1409;
		public const int SQRT = 1410;
		public const int SQRTPI = 1411;
		public const int STARTOFMONTH = 1412;
		public const int STARTOFQUARTER = 1413;
		public const int STARTOFWEEK = 1414;
		public const int STARTOFYEAR = 1415;
		public const int STDEVP = 1416;
		public const int STDEVS = 1417;
		public const int STDEVXP = 1418;
		public const int STDEVXS = 1419;
		public const int SUBSTITUTE = 1420;
		public const int SUBSTITUTEWITHINDEX = 1421;
		public const int SUM = 1422;
		public const int SUMMARIZE = 1423;
		public const int SUMMARIZECOLUMNS = 1424;
		public const int SUMX = 1425;
		public const int SWITCH = 1426;
		public const int SYD = 1427;
		public const int TDIST = 1428;
		public const int TDIST2T = 1429;
		public const int TDISTRT = 1430;
		public const int TINV = 1431;
		public const int TINV2T = 1432;
		public const int TABLEOF = 1433;
		public const int TABLETRAITS = 1434;
		public const int TAN = 1435;
		public const int TANH = 1436;
		public const int TBILLEQ = 1437;
		public const int TBILLPRICE = 1438;
		public const int TBILLYIELD = 1439;
		public const int TEXTCONTAINS = 1440;
		public const int TEXTSIMILARITY = 1441;
		public const int TIME = 1442;
		public const int TIMEVALUE = 1443;
		public const int TOCSV = 1444;
		public const int TODAY = 1445;
		public const int TOJSON = 1446;
		public const int TOPN = 1447;
		public const int TOPNPERLEVEL = 1448;
		public const int TOPNSKIP = 1449;
		public const int TOTALMTD = 1450;
		public const int TOTALQTD = 1451;
		public const int TOTALWTD = 1452;
		public const int TOTALYTD = 1453;
		public const int TREATAS = 1454;
		public const int TRIM = 1455;
		public const int TRUNC = 1457;
		public const int UNICHAR = 1458;
		public const int UNICODE = 1459;
		public const int UNION = 1460;
		public const int UPPER = 1461;
		public const int USERCULTURE = 1462;
		public const int USERELATIONSHIP = 1463;
		public const int USERNAME = 1464;
		public const int USEROBJECTID = 1465;
		public const int USERPRINCIPALNAME = 1466;
		public const int UTCNOW = 1467;
		public const int UTCTODAY = 1468;
		/// <summary>
		/// VALUE (1469) and VALUES (1470) come from function remapping. VAL (83) is a lexer type at
		/// or below the threshold, so a token never moves from 83 to either of these values.
		/// </summary>
		public const int VALUE = 1469;
		public const int VALUES = 1470;
		public const int VARP = 1471;
		public const int VARS = 1472;
		public const int VARXP = 1473;
		public const int VARXS = 1474;
		public const int VDB = 1475;
		public const int WEEKDAY = 1476;
		public const int WEEKNUM = 1477;
		public const int WINDOW = 1478;
		public const int XIRR = 1479;
		public const int XNPV = 1480;
		public const int YEARFRAC = 1482;
		public const int YIELD = 1483;
		public const int YIELDDISC = 1484;
		/// <summary>
		/// 1485 is the largest value defined here. A Type above it would come from a DaxFunction
		/// value above 485; it would have no matching constant, but ToString would still look up
		/// its name through the enum.
		/// </summary>
		public const int YIELDMAT = 1485;
	}
}
