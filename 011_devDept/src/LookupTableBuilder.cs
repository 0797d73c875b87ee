/*
 * Builds a dictionary that maps each token's integer id to a TableEntry pairing that token with
 * one handler, so a caller can find the handler from an id alone. The only method is static and
 * takes everything from its TokenSource argument, so the class holds no state. Each call builds
 * and returns a new dictionary, and nothing is cached here. The 205 Add calls are independent of
 * one another, so their order affects only which call fails first when two ids collide.
 */
using System.Collections.Generic;

internal sealed partial class LookupTableBuilder {
    /// <summary>
    /// Reads each token from source, calls GetId on it once, and uses the int it returns as the
    /// key. Because Dictionary.Add throws ArgumentException when a key is already present, the
    /// method either returns a table with exactly 205 distinct ids or throws and returns nothing.
    /// Two different token fields whose GetId calls return equal values count as a duplicate, even
    /// though the field names differ. The handler references compile inside this static method, so
    /// each must be a static member; an instance member would need an object that this method does
    /// not have.
    /// </summary>
    private static Dictionary<int, TableEntry> BuildTable(TokenSource source) {
        // The starting capacity of 256 is above the 205 entries added below, so the dictionary
        // never has to grow while it is filled. If the count passes 256, lookups still work the
        // same and only an internal resize is added. Keep the capacity at or above the entry count
        // when adding many rows.
        Dictionary<int, TableEntry> table = new Dictionary<int, TableEntry>(256);

        // Each row uses the same token field twice: once to compute the key and once to store in
        // the entry. The key is the int returned at this moment, so the stored key does not follow
        // any later change in what that token's GetId returns. When adding a row, use one field in
        // both places, or the key will not match the token inside the entry.
        table.Add(source.Token108.GetId(), new TableEntry(source.Token108, Handler350));
        // The number in a token field's name and the number in its handler's name do not line up:
        // Token108 goes with Handler350 and Token033 with Handler156. The pairing has to be read
        // from each row and cannot be worked out from either name.
        table.Add(source.Token033.GetId(), new TableEntry(source.Token033, Handler156));
        table.Add(source.Token090.GetId(), new TableEntry(source.Token090, Handler113));
        table.Add(source.Token131.GetId(), new TableEntry(source.Token131, Handler318));
        // The rows follow no numeric order of token or handler. To find a token's handler, search
        // for the token field's name rather than relying on position.
        table.Add(source.Token028.GetId(), new TableEntry(source.Token028, Handler243));
        table.Add(source.Token030.GetId(), new TableEntry(source.Token030, Handler343));
        table.Add(source.Token087.GetId(), new TableEntry(source.Token087, Handler200));
        table.Add(source.Token089.GetId(), new TableEntry(source.Token089, Handler305));
        table.Add(source.Token162.GetId(), new TableEntry(source.Token162, Handler303));
        table.Add(source.Token031.GetId(), new TableEntry(source.Token031, Handler126));
        table.Add(source.Token092.GetId(), new TableEntry(source.Token092, Handler188));
        table.Add(source.Token168.GetId(), new TableEntry(source.Token168, Handler155));
        // If this GetId call returned the same int as any earlier row, say the one for Token108,
        // this Add would throw ArgumentException. The half-filled local dictionary would then be
        // discarded, because the exception leaves the method before the return statement.
        table.Add(source.Token072.GetId(), new TableEntry(source.Token072, Handler045));
        table.Add(source.Token159.GetId(), new TableEntry(source.Token159, Handler255));
        table.Add(source.Token100.GetId(), new TableEntry(source.Token100, Handler065));
        table.Add(source.Token180.GetId(), new TableEntry(source.Token180, Handler007));
        table.Add(source.Token134.GetId(), new TableEntry(source.Token134, Handler283));
        table.Add(source.Token003.GetId(), new TableEntry(source.Token003, Handler002));
        table.Add(source.Token062.GetId(), new TableEntry(source.Token062, Handler285));
        table.Add(source.Token048.GetId(), new TableEntry(source.Token048, Handler146));
        table.Add(source.Token137.GetId(), new TableEntry(source.Token137, Handler299));
        table.Add(source.Token060.GetId(), new TableEntry(source.Token060, Handler043));
        table.Add(source.Token050.GetId(), new TableEntry(source.Token050, Handler319));
        table.Add(source.Token039.GetId(), new TableEntry(source.Token039, Handler340));
        table.Add(source.Token044.GetId(), new TableEntry(source.Token044, Handler348));
        table.Add(source.Token041.GetId(), new TableEntry(source.Token041, Handler064));
        table.Add(source.Token040.GetId(), new TableEntry(source.Token040, Handler149));
        table.Add(source.Token038.GetId(), new TableEntry(source.Token038, Handler114));
        table.Add(source.Token209.GetId(), new TableEntry(source.Token209, Handler297));
        table.Add(source.Token008.GetId(), new TableEntry(source.Token008, Handler196));
        table.Add(source.Token085.GetId(), new TableEntry(source.Token085, Handler154));
        table.Add(source.Token126.GetId(), new TableEntry(source.Token126, Handler150));
        table.Add(source.Token101.GetId(), new TableEntry(source.Token101, Handler131));
        table.Add(source.Token018.GetId(), new TableEntry(source.Token018, Handler089));
        table.Add(source.Token121.GetId(), new TableEntry(source.Token121, Handler096));
        table.Add(source.Token169.GetId(), new TableEntry(source.Token169, Handler219));
        table.Add(source.Token146.GetId(), new TableEntry(source.Token146, Handler189));
        // Token000 gets no special treatment despite its number. Its key is whatever GetId
        // returns, like every other row, so a zero id, if one occurs, is an ordinary key.
        table.Add(source.Token000.GetId(), new TableEntry(source.Token000, Handler253));
        table.Add(source.Token021.GetId(), new TableEntry(source.Token021, Handler117));
        table.Add(source.Token143.GetId(), new TableEntry(source.Token143, Handler213));
        table.Add(source.Token022.GetId(), new TableEntry(source.Token022, Handler075));
        table.Add(source.Token147.GetId(), new TableEntry(source.Token147, Handler167));
        table.Add(source.Token095.GetId(), new TableEntry(source.Token095, Handler098));
        table.Add(source.Token129.GetId(), new TableEntry(source.Token129, Handler021));
        table.Add(source.Token099.GetId(), new TableEntry(source.Token099, Handler220));
        table.Add(source.Token201.GetId(), new TableEntry(source.Token201, Handler322));
        table.Add(source.Token026.GetId(), new TableEntry(source.Token026, Handler183));
        table.Add(source.Token154.GetId(), new TableEntry(source.Token154, Handler241));
        table.Add(source.Token127.GetId(), new TableEntry(source.Token127, Handler006));
        table.Add(source.Token200.GetId(), new TableEntry(source.Token200, Handler059));
        table.Add(source.Token056.GetId(), new TableEntry(source.Token056, Handler260));
        table.Add(source.Token196.GetId(), new TableEntry(source.Token196, Handler211));
        // Each handler reference here is converted to the delegate type that the TableEntry
        // constructor expects. That conversion happens on every call of BuildTable, so building
        // the table twice creates separate delegate objects for the same handlers.
        table.Add(source.Token104.GetId(), new TableEntry(source.Token104, Handler275));
        table.Add(source.Token203.GetId(), new TableEntry(source.Token203, Handler208));
        table.Add(source.Token042.GetId(), new TableEntry(source.Token042, Handler261));
        table.Add(source.Token037.GetId(), new TableEntry(source.Token037, Handler087));
        table.Add(source.Token057.GetId(), new TableEntry(source.Token057, Handler036));
        table.Add(source.Token046.GetId(), new TableEntry(source.Token046, Handler210));
        table.Add(source.Token109.GetId(), new TableEntry(source.Token109, Handler314));
        table.Add(source.Token068.GetId(), new TableEntry(source.Token068, Handler212));
        table.Add(source.Token059.GetId(), new TableEntry(source.Token059, Handler122));
        table.Add(source.Token115.GetId(), new TableEntry(source.Token115, Handler157));
        table.Add(source.Token148.GetId(), new TableEntry(source.Token148, Handler033));
        table.Add(source.Token017.GetId(), new TableEntry(source.Token017, Handler347));
        table.Add(source.Token007.GetId(), new TableEntry(source.Token007, Handler050));
        table.Add(source.Token185.GetId(), new TableEntry(source.Token185, Handler085));
        table.Add(source.Token171.GetId(), new TableEntry(source.Token171, Handler119));
        table.Add(source.Token032.GetId(), new TableEntry(source.Token032, Handler076));
        table.Add(source.Token156.GetId(), new TableEntry(source.Token156, Handler069));
        table.Add(source.Token211.GetId(), new TableEntry(source.Token211, Handler248));
        table.Add(source.Token067.GetId(), new TableEntry(source.Token067, Handler330));
        table.Add(source.Token142.GetId(), new TableEntry(source.Token142, Handler357));
        // To remove a mapping, delete its whole row. Then the token's id is absent from the
        // returned table, and any lookup for that id finds nothing instead of reaching another
        // handler.
        table.Add(source.Token132.GetId(), new TableEntry(source.Token132, Handler101));
        table.Add(source.Token027.GetId(), new TableEntry(source.Token027, Handler227));
        table.Add(source.Token053.GetId(), new TableEntry(source.Token053, Handler280));
        table.Add(source.Token172.GetId(), new TableEntry(source.Token172, Handler325));
        table.Add(source.Token010.GetId(), new TableEntry(source.Token010, Handler300));
        table.Add(source.Token128.GetId(), new TableEntry(source.Token128, Handler067));
        table.Add(source.Token165.GetId(), new TableEntry(source.Token165, Handler335));
        table.Add(source.Token103.GetId(), new TableEntry(source.Token103, Handler327));
        table.Add(source.Token155.GetId(), new TableEntry(source.Token155, Handler222));
        table.Add(source.Token066.GetId(), new TableEntry(source.Token066, Handler111));
        table.Add(source.Token019.GetId(), new TableEntry(source.Token019, Handler128));
        table.Add(source.Token198.GetId(), new TableEntry(source.Token198, Handler139));
        table.Add(source.Token025.GetId(), new TableEntry(source.Token025, Handler234));
        table.Add(source.Token043.GetId(), new TableEntry(source.Token043, Handler100));
        table.Add(source.Token152.GetId(), new TableEntry(source.Token152, Handler133));
        table.Add(source.Token189.GetId(), new TableEntry(source.Token189, Handler232));
        table.Add(source.Token133.GetId(), new TableEntry(source.Token133, Handler017));
        table.Add(source.Token054.GetId(), new TableEntry(source.Token054, Handler030));
        table.Add(source.Token214.GetId(), new TableEntry(source.Token214, Handler268));
        table.Add(source.Token192.GetId(), new TableEntry(source.Token192, Handler331));
        // To change which handler a token uses, edit only the second argument of its row. Adding a
        // second row for the same token would repeat its id and make the method throw.
        table.Add(source.Token166.GetId(), new TableEntry(source.Token166, Handler226));
        table.Add(source.Token074.GetId(), new TableEntry(source.Token074, Handler013));
        table.Add(source.Token124.GetId(), new TableEntry(source.Token124, Handler346));
        table.Add(source.Token061.GetId(), new TableEntry(source.Token061, Handler159));
        table.Add(source.Token063.GetId(), new TableEntry(source.Token063, Handler078));
        table.Add(source.Token064.GetId(), new TableEntry(source.Token064, Handler060));
        table.Add(source.Token076.GetId(), new TableEntry(source.Token076, Handler184));
        table.Add(source.Token098.GetId(), new TableEntry(source.Token098, Handler273));
        table.Add(source.Token176.GetId(), new TableEntry(source.Token176, Handler136));
        table.Add(source.Token006.GetId(), new TableEntry(source.Token006, Handler022));
        table.Add(source.Token151.GetId(), new TableEntry(source.Token151, Handler326));
        table.Add(source.Token207.GetId(), new TableEntry(source.Token207, Handler019));
        table.Add(source.Token206.GetId(), new TableEntry(source.Token206, Handler194));
        table.Add(source.Token130.GetId(), new TableEntry(source.Token130, Handler218));
        table.Add(source.Token117.GetId(), new TableEntry(source.Token117, Handler112));
        table.Add(source.Token020.GetId(), new TableEntry(source.Token020, Handler323));
        table.Add(source.Token034.GetId(), new TableEntry(source.Token034, Handler120));
        table.Add(source.Token135.GetId(), new TableEntry(source.Token135, Handler042));
        table.Add(source.Token173.GetId(), new TableEntry(source.Token173, Handler266));
        table.Add(source.Token016.GetId(), new TableEntry(source.Token016, Handler349));
        table.Add(source.Token096.GetId(), new TableEntry(source.Token096, Handler134));
        table.Add(source.Token212.GetId(), new TableEntry(source.Token212, Handler129));
        table.Add(source.Token193.GetId(), new TableEntry(source.Token193, Handler336));
        table.Add(source.Token051.GetId(), new TableEntry(source.Token051, Handler249));
        table.Add(source.Token055.GetId(), new TableEntry(source.Token055, Handler320));
        table.Add(source.Token215.GetId(), new TableEntry(source.Token215, Handler317));
        // Handler001 is paired with Token210 here. The two numbers are unrelated, which again
        // shows that the names carry no mapping.
        table.Add(source.Token210.GetId(), new TableEntry(source.Token210, Handler001));
        table.Add(source.Token190.GetId(), new TableEntry(source.Token190, Handler191));
        table.Add(source.Token058.GetId(), new TableEntry(source.Token058, Handler175));
        table.Add(source.Token004.GetId(), new TableEntry(source.Token004, Handler178));
        table.Add(source.Token163.GetId(), new TableEntry(source.Token163, Handler225));
        table.Add(source.Token158.GetId(), new TableEntry(source.Token158, Handler306));
        table.Add(source.Token120.GetId(), new TableEntry(source.Token120, Handler147));
        table.Add(source.Token178.GetId(), new TableEntry(source.Token178, Handler351));
        table.Add(source.Token113.GetId(), new TableEntry(source.Token113, Handler142));
        table.Add(source.Token023.GetId(), new TableEntry(source.Token023, Handler095));
        table.Add(source.Token110.GetId(), new TableEntry(source.Token110, Handler055));
        table.Add(source.Token045.GetId(), new TableEntry(source.Token045, Handler190));
        table.Add(source.Token123.GetId(), new TableEntry(source.Token123, Handler169));
        table.Add(source.Token078.GetId(), new TableEntry(source.Token078, Handler028));
        table.Add(source.Token009.GetId(), new TableEntry(source.Token009, Handler282));
        table.Add(source.Token002.GetId(), new TableEntry(source.Token002, Handler339));
        table.Add(source.Token024.GetId(), new TableEntry(source.Token024, Handler302));
        table.Add(source.Token083.GetId(), new TableEntry(source.Token083, Handler207));
        table.Add(source.Token047.GetId(), new TableEntry(source.Token047, Handler192));
        table.Add(source.Token188.GetId(), new TableEntry(source.Token188, Handler237));
        table.Add(source.Token069.GetId(), new TableEntry(source.Token069, Handler332));
        table.Add(source.Token005.GetId(), new TableEntry(source.Token005, Handler309));
        table.Add(source.Token035.GetId(), new TableEntry(source.Token035, Handler124));
        table.Add(source.Token157.GetId(), new TableEntry(source.Token157, Handler086));
        // The rows are independent, so moving one elsewhere in the list changes nothing in the
        // resulting mapping. At most it changes which Add reports the error when ids clash.
        table.Add(source.Token116.GetId(), new TableEntry(source.Token116, Handler279));
        table.Add(source.Token112.GetId(), new TableEntry(source.Token112, Handler272));
        table.Add(source.Token194.GetId(), new TableEntry(source.Token194, Handler132));
        table.Add(source.Token075.GetId(), new TableEntry(source.Token075, Handler265));
        table.Add(source.Token140.GetId(), new TableEntry(source.Token140, Handler162));
        table.Add(source.Token174.GetId(), new TableEntry(source.Token174, Handler171));
        table.Add(source.Token160.GetId(), new TableEntry(source.Token160, Handler274));
        table.Add(source.Token097.GetId(), new TableEntry(source.Token097, Handler077));
        table.Add(source.Token122.GetId(), new TableEntry(source.Token122, Handler307));
        table.Add(source.Token179.GetId(), new TableEntry(source.Token179, Handler026));
        table.Add(source.Token195.GetId(), new TableEntry(source.Token195, Handler223));
        table.Add(source.Token080.GetId(), new TableEntry(source.Token080, Handler193));
        table.Add(source.Token029.GetId(), new TableEntry(source.Token029, Handler005));
        table.Add(source.Token014.GetId(), new TableEntry(source.Token014, Handler125));
        table.Add(source.Token191.GetId(), new TableEntry(source.Token191, Handler109));
        table.Add(source.Token086.GetId(), new TableEntry(source.Token086, Handler345));
        table.Add(source.Token001.GetId(), new TableEntry(source.Token001, Handler091));
        table.Add(source.Token012.GetId(), new TableEntry(source.Token012, Handler202));
        table.Add(source.Token204.GetId(), new TableEntry(source.Token204, Handler172));
        table.Add(source.Token015.GetId(), new TableEntry(source.Token015, Handler247));
        table.Add(source.Token205.GetId(), new TableEntry(source.Token205, Handler058));
        table.Add(source.Token118.GetId(), new TableEntry(source.Token118, Handler296));
        table.Add(source.Token065.GetId(), new TableEntry(source.Token065, Handler236));
        table.Add(source.Token183.GetId(), new TableEntry(source.Token183, Handler116));
        table.Add(source.Token208.GetId(), new TableEntry(source.Token208, Handler123));
        table.Add(source.Token114.GetId(), new TableEntry(source.Token114, Handler106));
        table.Add(source.Token145.GetId(), new TableEntry(source.Token145, Handler144));
        table.Add(source.Token107.GetId(), new TableEntry(source.Token107, Handler334));
        table.Add(source.Token036.GetId(), new TableEntry(source.Token036, Handler316));
        table.Add(source.Token093.GetId(), new TableEntry(source.Token093, Handler205));
        // Every row does the same work: compute the id, wrap the token and handler in a
        // TableEntry, and insert. None reads from the dictionary, so a row never depends on an
        // earlier row having been added.
        table.Add(source.Token144.GetId(), new TableEntry(source.Token144, Handler250));
        table.Add(source.Token073.GetId(), new TableEntry(source.Token073, Handler312));
        table.Add(source.Token170.GetId(), new TableEntry(source.Token170, Handler097));
        table.Add(source.Token079.GetId(), new TableEntry(source.Token079, Handler102));
        table.Add(source.Token153.GetId(), new TableEntry(source.Token153, Handler140));
        table.Add(source.Token150.GetId(), new TableEntry(source.Token150, Handler344));
        table.Add(source.Token105.GetId(), new TableEntry(source.Token105, Handler197));
        table.Add(source.Token052.GetId(), new TableEntry(source.Token052, Handler304));
        table.Add(source.Token141.GetId(), new TableEntry(source.Token141, Handler080));
        table.Add(source.Token138.GetId(), new TableEntry(source.Token138, Handler185));
        table.Add(source.Token077.GetId(), new TableEntry(source.Token077, Handler044));
        table.Add(source.Token111.GetId(), new TableEntry(source.Token111, Handler003));
        table.Add(source.Token071.GetId(), new TableEntry(source.Token071, Handler053));
        table.Add(source.Token070.GetId(), new TableEntry(source.Token070, Handler181));
        table.Add(source.Token181.GetId(), new TableEntry(source.Token181, Handler284));
        table.Add(source.Token186.GetId(), new TableEntry(source.Token186, Handler199));
        table.Add(source.Token125.GetId(), new TableEntry(source.Token125, Handler029));
        table.Add(source.Token149.GetId(), new TableEntry(source.Token149, Handler186));
        table.Add(source.Token184.GetId(), new TableEntry(source.Token184, Handler293));
        table.Add(source.Token084.GetId(), new TableEntry(source.Token084, Handler165));
        table.Add(source.Token049.GetId(), new TableEntry(source.Token049, Handler209));
        table.Add(source.Token091.GetId(), new TableEntry(source.Token091, Handler103));
        // Handler000 is used here with Token088. As elsewhere, the handler's number gives no hint
        // of which token it serves.
        table.Add(source.Token088.GetId(), new TableEntry(source.Token088, Handler000));
        table.Add(source.Token182.GetId(), new TableEntry(source.Token182, Handler295));
        table.Add(source.Token013.GetId(), new TableEntry(source.Token013, Handler025));
        table.Add(source.Token177.GetId(), new TableEntry(source.Token177, Handler034));
        table.Add(source.Token081.GetId(), new TableEntry(source.Token081, Handler353));
        table.Add(source.Token175.GetId(), new TableEntry(source.Token175, Handler062));
        table.Add(source.Token139.GetId(), new TableEntry(source.Token139, Handler012));
        table.Add(source.Token161.GetId(), new TableEntry(source.Token161, Handler229));
        table.Add(source.Token164.GetId(), new TableEntry(source.Token164, Handler072));
        table.Add(source.Token119.GetId(), new TableEntry(source.Token119, Handler182));
        // Last of the 205 inserts. By this point each key is known to be unique, since any repeat
        // would already have thrown before this row.
        table.Add(source.Token199.GetId(), new TableEntry(source.Token199, Handler070));
        // The caller receives the only reference to this newly built dictionary. Changes the
        // caller makes to it do not affect later calls, because each call starts from a new, empty
        // dictionary.
        return table;
    }
}
