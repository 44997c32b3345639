/*
 * Stand-in for the program's string table, which hides its strings and is not in the repository.
 * Each entry returns a neutral placeholder, "[" + N + "]". Only where the code's own logic, a file
 * format or a protocol fixes a value does an entry return that value, with a comment naming the
 * line that fixes it.
 */
namespace Resources
{
    /// <summary>
    /// Every accessor returns a constant with no lookup, so repeated calls give equal strings.
    /// GetString308 and GetString309 are built from GetString141 and GetString142, so changing
    /// either of those also changes the prefixes that a stored config must re-parse to. The "/304"
    /// value has to match the path that the LicenceServer test fixture appends to its endpoint.
    /// </summary>
    internal static class StringTable
    {
        internal static string GetString0() => "[0]";
        internal static string GetString1() => "[1]";
        internal static string GetString4() => "[4]";
        internal static string GetString7() => "[7]";
        internal static string GetString25() => "[25]";
        internal static string GetString27() => "[27]";
        internal static string GetString29() => "[29]";
        internal static string GetString47() => "[47]";
        internal static string GetString54() => "[54]";
        internal static string GetString56() => "[56]";
        internal static string GetString61() => "[61]";
        internal static string GetString92() => "[92]";
        internal static string GetString93() => "[93]";
        internal static string GetString95() => "[95]";
        internal static string GetString98() => "[98]";
        internal static string GetString104() => "[104]";
        internal static string GetString109() => "[109]";
        internal static string GetString114() => "[114]";
        internal static string GetString115() => "[115]";
        internal static string GetString141() => "[141]";
        internal static string GetString142() => "[142]";
        internal static string GetString143() => "[143]";
        internal static string GetString144() => "[144]";
        internal static string GetString169() => "[169]";
        internal static string GetString170() => "[170]";
        internal static string GetString171() => "[171]";
        // LicenseStore.Load splits the saved text on '\n'.
        internal static string GetString172() => "\n";
        internal static string GetString173() => "[173]";
        internal static string GetString174() => "[174]";
        internal static string GetString175() => "[175]";
        internal static string GetString176() => "[176]";
        internal static string GetString177() => "[177]";
        internal static string GetString178() => "[178]";
        internal static string GetString179() => "[179]";
        internal static string GetString180() => "[180]";
        internal static string GetString181() => "[181]";
        internal static string GetString182() => "[182]";
        internal static string GetString183() => "[183]";
        internal static string GetString184() => "[184]";
        internal static string GetString185() => "[185]";
        internal static string GetString186() => "[186]";
        internal static string GetString187() => "[187]";
        internal static string GetString188() => "[188]";
        internal static string GetString189() => "[189]";
        internal static string GetString190() => "[190]";
        internal static string GetString191() => "[191]";
        internal static string GetString192() => "[192]";
        internal static string GetString193() => "[193]";
        internal static string GetString194() => "[194]";
        internal static string GetString195() => "[195]";
        internal static string GetString196() => "[196]";
        internal static string GetString197() => "[197]";
        internal static string GetString198() => "[198]";
        internal static string GetString199() => "[199]";
        internal static string GetString200() => "[200]";
        internal static string GetString201() => "[201]";
        internal static string GetString202() => "[202]";
        internal static string GetString203() => "[203]";
        internal static string GetString204() => "[204]";
        internal static string GetString205() => "[205]";
        internal static string GetString206() => "[206]";
        internal static string GetString207() => "[207]";
        internal static string GetString208() => "[208]";
        internal static string GetString209() => "[209]";
        internal static string GetString210() => "[210]";
        internal static string GetString211() => "[211]";
        internal static string GetString212() => "[212]";
        internal static string GetString213() => "[213]";
        internal static string GetString214() => "[214]";
        internal static string GetString215() => "[215]";
        internal static string GetString216() => "[216]";
        internal static string GetString217() => "[217]";
        // LicenseActivationDialog.ActivateClicked formats the expiry date with it.
        internal static string GetString218() => "yyyy-MM-dd";
        internal static string GetString219() => "[219]";
        internal static string GetString220() => "[220]";
        internal static string GetString221() => "[221]";
        internal static string GetString222() => "[222]";
        internal static string GetString223() => "[223]";
        internal static string GetString224() => "[224]";
        internal static string GetString225() => "[225]";
        internal static string GetString226() => "[226]";
        internal static string GetString227() => "[227]";
        internal static string GetString228() => "[228]";
        internal static string GetString229() => "[229]";
        internal static string GetString230() => "[230]";
        internal static string GetString231() => "[231]";
        internal static string GetString232() => "[232]";
        internal static string GetString233() => "[233]";
        internal static string GetString234() => "[234]";
        internal static string GetString235() => "[235]";
        internal static string GetString236() => "[236]";
        internal static string GetString237() => "[237]";
        internal static string GetString238() => "[238]";
        internal static string GetString239() => "[239]";
        internal static string GetString240() => "[240]";
        internal static string GetString241() => "[241]";
        internal static string GetString242() => "[242]";
        internal static string GetString243() => "[243]";
        internal static string GetString244() => "[244]";
        internal static string GetString245() => "[245]";
        internal static string GetString246() => "[246]";
        internal static string GetString247() => "[247]";
        internal static string GetString248() => "[248]";
        internal static string GetString249() => "[249]";
        internal static string GetString250() => "[250]";
        internal static string GetString251() => "[251]";
        internal static string GetString252() => "[252]";
        internal static string GetString253() => "[253]";
        internal static string GetString254() => "[254]";
        internal static string GetString255() => "[255]";
        internal static string GetString256() => "[256]";
        internal static string GetString257() => "[257]";
        internal static string GetString258() => "[258]";
        internal static string GetString259() => "[259]";
        internal static string GetString260() => "[260]";
        internal static string GetString261() => "[261]";
        internal static string GetString262() => "[262]";
        internal static string GetString263() => "[263]";
        internal static string GetString264() => "[264]";
        internal static string GetString265() => "[265]";
        internal static string GetString266() => "[266]";
        internal static string GetString267() => "[267]";
        internal static string GetString268() => "[268]";
        internal static string GetString269() => "[269]";
        internal static string GetString270() => "[270]";
        internal static string GetString271() => "[271]";
        internal static string GetString272() => "[272]";
        internal static string GetString273() => "[273]";
        internal static string GetString274() => "[274]";
        internal static string GetString275() => "[275]";
        internal static string GetString276() => "[276]";
        internal static string GetString294() => "[294]";
        internal static string GetString295() => "[295]";
        internal static string GetString296() => "[296]";
        internal static string GetString297() => "[297]";
        internal static string GetString299() => "[299]";
        internal static string GetString300() => "[300]";
        internal static string GetString301() => "[301]";
        internal static string GetString302() => "[302]";
        internal static string GetString303() => "[303]";
        // CanonicalConfig compares it with Uri.AbsolutePath, which starts with '/'.
        internal static string GetString304() => "/304";
        internal static string GetString305() => "[305]";
        internal static string GetString306() => "[306]";
        internal static string GetString307() => "[307]";
        // ReadVerifiedConfig requires the stored config to re-parse, through CanonicalConfig, to itself.
        internal static string GetString308() => GetString141() + "=";
        // as 308.
        internal static string GetString309() => "\n" + GetString142() + "=";
        // as 308.
        internal static string GetString310() => "\n";
        // Digest is SHA-256, and the signature must name that hash.
        internal static string GetString311() => "SHA256";
        internal static string GetString313() => "[313]";
        internal static string GetString314() => "[314]";
        internal static string GetString315() => "[315]";
        internal static string GetString316() => "[316]";
        internal static string GetString317() => "[317]";
        internal static string GetString327() => "[327]";
        internal static string GetString328() => "[328]";
        // LicenseClient.Find posts the key: an HTTP method.
        internal static string GetString329() => "POST";
        // LicenseClient.Find sends JSON: a content type.
        internal static string GetString330() => "application/json";
        internal static string GetString331() => "[331]";
        internal static string GetString332() => "[332]";
        internal static string GetString333() => "[333]";
        internal static string GetString334() => "[334]";
        internal static string GetString335() => "[335]";
        internal static string GetString336() => "[336]";
        internal static string GetString337() => "[337]";
        internal static string GetString338() => "[338]";
        internal static string GetString339() => "[339]";
        internal static string GetString340() => "[340]";
        internal static string GetString341() => "[341]";
        // MainForm shows the net result signed: a number format.
        internal static string GetString342() => "+0;-0;0";
        internal static string GetString343() => "[343]";
        internal static string GetString344() => "[344]";
        internal static string GetString345() => "[345]";
        internal static string GetString346() => "[346]";
        internal static string GetString347() => "[347]";
        internal static string GetString348() => "[348]";
        internal static string GetString349() => "[349]";
        internal static string GetString350() => "[350]";
        internal static string GetString351() => "[351]";
        internal static string GetString352() => "[352]";
        internal static string GetString353() => "[353]";
        internal static string GetString354() => "[354]";
    }
}
