/*
 * Builds a lookup table from int keys to SlotEntry pairs for ObjectRegistry, taking every key and
 * member from one SourceSet. BuildSlotTable walks a fixed list of the source's members. For each
 * one it computes the key with the member's bdu() and pairs the member with a RegistrySlot kept in
 * a DefaultFactories member. Each RegistrySlot is created through ??= the first time its line runs
 * and is reused by later calls. The slots are therefore shared state across all tables, while each
 * call still returns its own new dictionary. Keys must be distinct across the list, because
 * Dictionary.Add throws on a repeat.
 */
using System.Collections.Generic;

internal sealed partial class ObjectRegistry
{
	/// <summary>
	/// Returns a new dictionary with one entry per listed source member, 205 in all when it
	/// completes. The result depends on two inputs: the keys come from the members' bdu() values at
	/// call time, and the slots come from whatever the DefaultFactories members hold when each line
	/// runs. source must not be null, since reading its first member would throw a
	/// NullReferenceException before anything is added. The method keeps no state of its own, so
	/// calls made while those members are unchanged give separate dictionaries that were handed the
	/// same RegistrySlot instances.
	/// </summary>
	private static Dictionary<int, SlotEntry> BuildSlotTable(SourceSet source)
	{
		// The initial capacity of 256 is above the 205 entries added below, so the dictionary
		// fills without resizing. The capacity is only a starting size: adding more than 51
		// further lines would make the dictionary grow, not fail.
		Dictionary<int, SlotEntry> table = new Dictionary<int, SlotEntry>(256);

		// Every line has the same shape. C# evaluates the arguments left to right: first the key
		// from bdu(), then the SlotEntry. The SlotEntry's second argument reads the
		// DefaultFactories member and, only if that member is null, constructs a RegistrySlot and
		// stores it there. Add runs last. A member and its slot are paired only by sharing a line,
		// not by the key's value, so moving a ReferenceSlot member to another line changes which
		// source member it is paired with.
		table.Add(source.abr.bdu(), new SlotEntry(source.abr, DefaultFactories.ReferenceSlot151 ??= new RegistrySlot(jqh)));
		// On a first call a ReferenceSlot member that nothing has set is null, so the line creates
		// its RegistrySlot. On any later call ??= finds the stored object and skips construction.
		// For example, if ReferenceSlot096 already holds an object, this line reuses it, and the
		// value written here for the RegistrySlot constructor is not used.
		table.Add(source.ys.bdu(), new SlotEntry(source.ys, DefaultFactories.ReferenceSlot096 ??= new RegistrySlot(jiv)));
		table.Add(source.aaz.bdu(), new SlotEntry(source.aaz, DefaultFactories.ReferenceSlot012 ??= new RegistrySlot(jhe)));
		table.Add(source.aco.bdu(), new SlotEntry(source.aco, DefaultFactories.ReferenceSlot058 ??= new RegistrySlot(jpb)));
		table.Add(source.yn.bdu(), new SlotEntry(source.yn, DefaultFactories.ReferenceSlot026 ??= new RegistrySlot(jme)));
		table.Add(source.yp.bdu(), new SlotEntry(source.yp, DefaultFactories.ReferenceSlot061 ??= new RegistrySlot(jqa)));
		table.Add(source.aaw.bdu(), new SlotEntry(source.aaw, DefaultFactories.ReferenceSlot161 ??= new RegistrySlot(jkn)));
		table.Add(source.aay.bdu(), new SlotEntry(source.aay, DefaultFactories.ReferenceSlot133 ??= new RegistrySlot(joo)));
		table.Add(source.adu.bdu(), new SlotEntry(source.adu, DefaultFactories.ReferenceSlot039 ??= new RegistrySlot(jom)));
		table.Add(source.yq.bdu(), new SlotEntry(source.yq, DefaultFactories.ReferenceSlot057 ??= new RegistrySlot(jhr)));
		table.Add(source.abb.bdu(), new SlotEntry(source.abb, DefaultFactories.ReferenceSlot188 ??= new RegistrySlot(jkb)));
		table.Add(source.aea.bdu(), new SlotEntry(source.aea, DefaultFactories.ReferenceSlot028 ??= new RegistrySlot(jiu)));
		table.Add(source.aah.bdu(), new SlotEntry(source.aah, DefaultFactories.ReferenceSlot046 ??= new RegistrySlot(jeo)));
		table.Add(source.adr.bdu(), new SlotEntry(source.adr, DefaultFactories.ReferenceSlot041 ??= new RegistrySlot(jmq)));
		table.Add(source.abj.bdu(), new SlotEntry(source.abj, DefaultFactories.ReferenceSlot070 ??= new RegistrySlot(jfi)));
		table.Add(source.aem.bdu(), new SlotEntry(source.aem, DefaultFactories.ReferenceSlot121 ??= new RegistrySlot(jdc)));
		table.Add(source.acr.bdu(), new SlotEntry(source.acr, DefaultFactories.ReferenceSlot123 ??= new RegistrySlot(jns)));
		table.Add(source.xm.bdu(), new SlotEntry(source.xm, DefaultFactories.ReferenceSlot036 ??= new RegistrySlot(jcx)));
		table.Add(source.zx.bdu(), new SlotEntry(source.zx, DefaultFactories.ReferenceSlot066 ??= new RegistrySlot(jnu)));
		table.Add(source.zi.bdu(), new SlotEntry(source.zi, DefaultFactories.ReferenceSlot140 ??= new RegistrySlot(jil)));
		table.Add(source.acu.bdu(), new SlotEntry(source.acu, DefaultFactories.ReferenceSlot165 ??= new RegistrySlot(joi)));
		table.Add(source.zv.bdu(), new SlotEntry(source.zv, DefaultFactories.ReferenceSlot147 ??= new RegistrySlot(jem)));
		table.Add(source.zk.bdu(), new SlotEntry(source.zk, DefaultFactories.ReferenceSlot146 ??= new RegistrySlot(jpc)));
		table.Add(source.yy.bdu(), new SlotEntry(source.yy, DefaultFactories.ReferenceSlot049 ??= new RegistrySlot(jpx)));
		table.Add(source.zd.bdu(), new SlotEntry(source.zd, DefaultFactories.ReferenceSlot162 ??= new RegistrySlot(jqf)));
		table.Add(source.za.bdu(), new SlotEntry(source.za, DefaultFactories.ReferenceSlot082 ??= new RegistrySlot(jfh)));
		table.Add(source.yz.bdu(), new SlotEntry(source.yz, DefaultFactories.ReferenceSlot137 ??= new RegistrySlot(jio)));
		table.Add(source.yx.bdu(), new SlotEntry(source.yx, DefaultFactories.ReferenceSlot159 ??= new RegistrySlot(jhf)));
		table.Add(source.afp.bdu(), new SlotEntry(source.afp, DefaultFactories.ReferenceSlot173 ??= new RegistrySlot(jog)));
		table.Add(source.xr.bdu(), new SlotEntry(source.xr, DefaultFactories.ReferenceSlot157 ??= new RegistrySlot(jkj)));
		table.Add(source.aau.bdu(), new SlotEntry(source.aau, DefaultFactories.ReferenceSlot017 ??= new RegistrySlot(jit)));
		table.Add(source.acj.bdu(), new SlotEntry(source.acj, DefaultFactories.ReferenceSlot024 ??= new RegistrySlot(jip)));
		table.Add(source.abk.bdu(), new SlotEntry(source.abk, DefaultFactories.ReferenceSlot204 ??= new RegistrySlot(jhw)));
		table.Add(source.yb.bdu(), new SlotEntry(source.yb, DefaultFactories.ReferenceSlot098 ??= new RegistrySlot(jgg)));
		table.Add(source.ace.bdu(), new SlotEntry(source.ace, DefaultFactories.ReferenceSlot183 ??= new RegistrySlot(jgn)));
		table.Add(source.aeb.bdu(), new SlotEntry(source.aeb, DefaultFactories.ReferenceSlot124 ??= new RegistrySlot(jlg)));
		table.Add(source.ade.bdu(), new SlotEntry(source.ade, DefaultFactories.ReferenceSlot171 ??= new RegistrySlot(jkc)));
		table.Add(source.xi.bdu(), new SlotEntry(source.xi, DefaultFactories.ReferenceSlot047 ??= new RegistrySlot(jmo)));
		table.Add(source.ye.bdu(), new SlotEntry(source.ye, DefaultFactories.ReferenceSlot201 ??= new RegistrySlot(jhi)));
		table.Add(source.ada.bdu(), new SlotEntry(source.ada, DefaultFactories.ReferenceSlot006 ??= new RegistrySlot(jla)));
		table.Add(source.yf.bdu(), new SlotEntry(source.yf, DefaultFactories.ReferenceSlot197 ??= new RegistrySlot(jfs)));
		table.Add(source.adf.bdu(), new SlotEntry(source.adf, DefaultFactories.ReferenceSlot037 ??= new RegistrySlot(jjg)));
		table.Add(source.abe.bdu(), new SlotEntry(source.abe, DefaultFactories.ReferenceSlot129 ??= new RegistrySlot(jgp)));
		table.Add(source.acm.bdu(), new SlotEntry(source.acm, DefaultFactories.ReferenceSlot087 ??= new RegistrySlot(jdq)));
		table.Add(source.abi.bdu(), new SlotEntry(source.abi, DefaultFactories.ReferenceSlot117 ??= new RegistrySlot(jlh)));
		table.Add(source.afh.bdu(), new SlotEntry(source.afh, DefaultFactories.ReferenceSlot071 ??= new RegistrySlot(jpf)));
		table.Add(source.yk.bdu(), new SlotEntry(source.yk, DefaultFactories.ReferenceSlot067 ??= new RegistrySlot(jjw)));
		table.Add(source.adm.bdu(), new SlotEntry(source.adm, DefaultFactories.ReferenceSlot199 ??= new RegistrySlot(jmc)));
		table.Add(source.ack.bdu(), new SlotEntry(source.ack, DefaultFactories.ReferenceSlot083 ??= new RegistrySlot(jdb)));
		table.Add(source.afg.bdu(), new SlotEntry(source.afg, DefaultFactories.ReferenceSlot164 ??= new RegistrySlot(jfc)));
		// A ReferenceSlot member that other code set before this method runs keeps that value,
		// since ??= assigns only when the member is null. The entry then receives that object
		// rather than one built from the value on its line. If such a member is reset to null
		// between calls, the next build creates a fresh RegistrySlot for it, while entries from
		// earlier calls were constructed with the old object.
		table.Add(source.zr.bdu(), new SlotEntry(source.zr, DefaultFactories.ReferenceSlot085 ??= new RegistrySlot(jmv)));
		table.Add(source.afc.bdu(), new SlotEntry(source.afc, DefaultFactories.ReferenceSlot021 ??= new RegistrySlot(jky)));
		table.Add(source.abn.bdu(), new SlotEntry(source.abn, DefaultFactories.ReferenceSlot079 ??= new RegistrySlot(jnk)));
		table.Add(source.afj.bdu(), new SlotEntry(source.afj, DefaultFactories.ReferenceSlot035 ??= new RegistrySlot(jkv)));
		table.Add(source.zb.bdu(), new SlotEntry(source.zb, DefaultFactories.ReferenceSlot113 ??= new RegistrySlot(jmw)));
		table.Add(source.yw.bdu(), new SlotEntry(source.yw, DefaultFactories.ReferenceSlot051 ??= new RegistrySlot(jge)));
		table.Add(source.zs.bdu(), new SlotEntry(source.zs, DefaultFactories.ReferenceSlot186 ??= new RegistrySlot(jef)));
		table.Add(source.zf.bdu(), new SlotEntry(source.zf, DefaultFactories.ReferenceSlot075 ??= new RegistrySlot(jkx)));
		table.Add(source.abs.bdu(), new SlotEntry(source.abs, DefaultFactories.ReferenceSlot027 ??= new RegistrySlot(jox)));
		table.Add(source.aad.bdu(), new SlotEntry(source.aad, DefaultFactories.ReferenceSlot044 ??= new RegistrySlot(jkz)));
		table.Add(source.zu.bdu(), new SlotEntry(source.zu, DefaultFactories.ReferenceSlot172 ??= new RegistrySlot(jhn)));
		table.Add(source.aby.bdu(), new SlotEntry(source.aby, DefaultFactories.ReferenceSlot064 ??= new RegistrySlot(jiw)));
		table.Add(source.adg.bdu(), new SlotEntry(source.adg, DefaultFactories.ReferenceSlot104 ??= new RegistrySlot(jec)));
		table.Add(source.ya.bdu(), new SlotEntry(source.ya, DefaultFactories.ReferenceSlot144 ??= new RegistrySlot(jqe)));
		table.Add(source.xq.bdu(), new SlotEntry(source.xq, DefaultFactories.ReferenceSlot116 ??= new RegistrySlot(jet)));
		table.Add(source.aer.bdu(), new SlotEntry(source.aer, DefaultFactories.ReferenceSlot042 ??= new RegistrySlot(jgc)));
		table.Add(source.aed.bdu(), new SlotEntry(source.aed, DefaultFactories.ReferenceSlot094 ??= new RegistrySlot(jhk)));
		table.Add(source.yr.bdu(), new SlotEntry(source.yr, DefaultFactories.ReferenceSlot084 ??= new RegistrySlot(jft)));
		table.Add(source.ado.bdu(), new SlotEntry(source.ado, DefaultFactories.ReferenceSlot077 ??= new RegistrySlot(jfm)));
		table.Add(source.afr.bdu(), new SlotEntry(source.afr, DefaultFactories.ReferenceSlot030 ??= new RegistrySlot(jmj)));
		table.Add(source.aac.bdu(), new SlotEntry(source.aac, DefaultFactories.ReferenceSlot108 ??= new RegistrySlot(jpn)));
		table.Add(source.acz.bdu(), new SlotEntry(source.acz, DefaultFactories.ReferenceSlot119 ??= new RegistrySlot(jqo)));
		table.Add(source.acp.bdu(), new SlotEntry(source.acp, DefaultFactories.ReferenceSlot135 ??= new RegistrySlot(jgs)));
		table.Add(source.ym.bdu(), new SlotEntry(source.ym, DefaultFactories.ReferenceSlot150 ??= new RegistrySlot(jlo)));
		table.Add(source.zo.bdu(), new SlotEntry(source.zo, DefaultFactories.ReferenceSlot032 ??= new RegistrySlot(jnp)));
		// bdu() is called once per member per build, and its result is used only as the key. If
		// that result can differ between calls, the same member may sit under different keys in
		// tables built at different times while still paired with the same cached slot.
		table.Add(source.aee.bdu(), new SlotEntry(source.aee, DefaultFactories.ReferenceSlot005 ??= new RegistrySlot(jpi)));
		table.Add(source.xt.bdu(), new SlotEntry(source.xt, DefaultFactories.ReferenceSlot130 ??= new RegistrySlot(joj)));
		table.Add(source.acl.bdu(), new SlotEntry(source.acl, DefaultFactories.ReferenceSlot002 ??= new RegistrySlot(jfk)));
		table.Add(source.adx.bdu(), new SlotEntry(source.adx, DefaultFactories.ReferenceSlot155 ??= new RegistrySlot(jps)));
		table.Add(source.abm.bdu(), new SlotEntry(source.abm, DefaultFactories.ReferenceSlot015 ??= new RegistrySlot(jpk)));
		table.Add(source.adn.bdu(), new SlotEntry(source.adn, DefaultFactories.ReferenceSlot174 ??= new RegistrySlot(jlj)));
		table.Add(source.aab.bdu(), new SlotEntry(source.aab, DefaultFactories.ReferenceSlot189 ??= new RegistrySlot(jhc)));
		table.Add(source.yc.bdu(), new SlotEntry(source.yc, DefaultFactories.ReferenceSlot099 ??= new RegistrySlot(jht)));
		table.Add(source.afe.bdu(), new SlotEntry(source.afe, DefaultFactories.ReferenceSlot126 ??= new RegistrySlot(jie)));
		table.Add(source.yj.bdu(), new SlotEntry(source.yj, DefaultFactories.ReferenceSlot196 ??= new RegistrySlot(jlv)));
		table.Add(source.zc.bdu(), new SlotEntry(source.zc, DefaultFactories.ReferenceSlot203 ??= new RegistrySlot(jgr)));
		table.Add(source.adk.bdu(), new SlotEntry(source.adk, DefaultFactories.ReferenceSlot181 ??= new RegistrySlot(jhy)));
		table.Add(source.aev.bdu(), new SlotEntry(source.aev, DefaultFactories.ReferenceSlot007 ??= new RegistrySlot(jlt)));
		table.Add(source.acq.bdu(), new SlotEntry(source.acq, DefaultFactories.ReferenceSlot110 ??= new RegistrySlot(jdm)));
		table.Add(source.zp.bdu(), new SlotEntry(source.zp, DefaultFactories.ReferenceSlot033 ??= new RegistrySlot(jdz)));
		table.Add(source.afu.bdu(), new SlotEntry(source.afu, DefaultFactories.ReferenceSlot118 ??= new RegistrySlot(jnd)));
		table.Add(source.aey.bdu(), new SlotEntry(source.aey, DefaultFactories.ReferenceSlot019 ??= new RegistrySlot(jpo)));
		table.Add(source.ady.bdu(), new SlotEntry(source.ady, DefaultFactories.ReferenceSlot004 ??= new RegistrySlot(jln)));
		table.Add(source.aaj.bdu(), new SlotEntry(source.aaj, DefaultFactories.ReferenceSlot088 ??= new RegistrySlot(jdi)));
		table.Add(source.ach.bdu(), new SlotEntry(source.ach, DefaultFactories.ReferenceSlot074 ??= new RegistrySlot(jqd)));
		table.Add(source.zw.bdu(), new SlotEntry(source.zw, DefaultFactories.ReferenceSlot125 ??= new RegistrySlot(jiy)));
		table.Add(source.zy.bdu(), new SlotEntry(source.zy, DefaultFactories.ReferenceSlot191 ??= new RegistrySlot(jfv)));
		table.Add(source.zz.bdu(), new SlotEntry(source.zz, DefaultFactories.ReferenceSlot103 ??= new RegistrySlot(jfd)));
		table.Add(source.aal.bdu(), new SlotEntry(source.aal, DefaultFactories.ReferenceSlot198 ??= new RegistrySlot(jjx)));
		table.Add(source.abh.bdu(), new SlotEntry(source.abh, DefaultFactories.ReferenceSlot168 ??= new RegistrySlot(jni)));
		// Any new line added to this list needs a source member whose bdu() differs from every
		// other key at call time. The clash check happens only when Add runs, so a repeated key
		// appears as an ArgumentException when the method runs, not at compile time.
		table.Add(source.aei.bdu(), new SlotEntry(source.aei, DefaultFactories.ReferenceSlot179 ??= new RegistrySlot(jib)));
		table.Add(source.xp.bdu(), new SlotEntry(source.xp, DefaultFactories.ReferenceSlot143 ??= new RegistrySlot(jdr)));
		table.Add(source.adj.bdu(), new SlotEntry(source.adj, DefaultFactories.ReferenceSlot008 ??= new RegistrySlot(jpj)));
		table.Add(source.afn.bdu(), new SlotEntry(source.afn, DefaultFactories.ReferenceSlot120 ??= new RegistrySlot(jdo)));
		table.Add(source.afm.bdu(), new SlotEntry(source.afm, DefaultFactories.ReferenceSlot080 ??= new RegistrySlot(jkh)));
		table.Add(source.acn.bdu(), new SlotEntry(source.acn, DefaultFactories.ReferenceSlot055 ??= new RegistrySlot(jlf)));
		table.Add(source.aca.bdu(), new SlotEntry(source.aca, DefaultFactories.ReferenceSlot163 ??= new RegistrySlot(jhd)));
		table.Add(source.yd.bdu(), new SlotEntry(source.yd, DefaultFactories.ReferenceSlot160 ??= new RegistrySlot(jpg)));
		table.Add(source.yt.bdu(), new SlotEntry(source.yt, DefaultFactories.ReferenceSlot177 ??= new RegistrySlot(jhl)));
		table.Add(source.acs.bdu(), new SlotEntry(source.acs, DefaultFactories.ReferenceSlot128 ??= new RegistrySlot(jel)));
		table.Add(source.aef.bdu(), new SlotEntry(source.aef, DefaultFactories.ReferenceSlot169 ??= new RegistrySlot(jnb)));
		table.Add(source.xz.bdu(), new SlotEntry(source.xz, DefaultFactories.ReferenceSlot090 ??= new RegistrySlot(jqg)));
		table.Add(source.abf.bdu(), new SlotEntry(source.abf, DefaultFactories.ReferenceSlot052 ??= new RegistrySlot(jhz)));
		table.Add(source.afs.bdu(), new SlotEntry(source.afs, DefaultFactories.ReferenceSlot081 ??= new RegistrySlot(jhu)));
		table.Add(source.aez.bdu(), new SlotEntry(source.aez, DefaultFactories.ReferenceSlot010 ??= new RegistrySlot(jpt)));
		table.Add(source.zm.bdu(), new SlotEntry(source.zm, DefaultFactories.ReferenceSlot093 ??= new RegistrySlot(jmk)));
		table.Add(source.zq.bdu(), new SlotEntry(source.zq, DefaultFactories.ReferenceSlot154 ??= new RegistrySlot(jpd)));
		table.Add(source.afv.bdu(), new SlotEntry(source.afv, DefaultFactories.ReferenceSlot040 ??= new RegistrySlot(jpa)));
		table.Add(source.afq.bdu(), new SlotEntry(source.afq, DefaultFactories.ReferenceSlot176 ??= new RegistrySlot(jcw)));
		table.Add(source.aew.bdu(), new SlotEntry(source.aew, DefaultFactories.ReferenceSlot156 ??= new RegistrySlot(jke)));
		table.Add(source.zt.bdu(), new SlotEntry(source.zt, DefaultFactories.ReferenceSlot138 ??= new RegistrySlot(jjo)));
		table.Add(source.xn.bdu(), new SlotEntry(source.xn, DefaultFactories.ReferenceSlot195 ??= new RegistrySlot(jjr)));
		table.Add(source.adv.bdu(), new SlotEntry(source.adv, DefaultFactories.ReferenceSlot148 ??= new RegistrySlot(jlm)));
		table.Add(source.adq.bdu(), new SlotEntry(source.adq, DefaultFactories.ReferenceSlot114 ??= new RegistrySlot(jop)));
		table.Add(source.acd.bdu(), new SlotEntry(source.acd, DefaultFactories.ReferenceSlot141 ??= new RegistrySlot(jim)));
		table.Add(source.aek.bdu(), new SlotEntry(source.aek, DefaultFactories.ReferenceSlot038 ??= new RegistrySlot(jqi)));
		table.Add(source.abw.bdu(), new SlotEntry(source.abw, DefaultFactories.ReferenceSlot068 ??= new RegistrySlot(jih)));
		table.Add(source.yg.bdu(), new SlotEntry(source.yg, DefaultFactories.ReferenceSlot053 ??= new RegistrySlot(jgm)));
		table.Add(source.abt.bdu(), new SlotEntry(source.abt, DefaultFactories.ReferenceSlot018 ??= new RegistrySlot(jey)));
		table.Add(source.ze.bdu(), new SlotEntry(source.ze, DefaultFactories.ReferenceSlot011 ??= new RegistrySlot(jkd)));
		// If a RegistrySlot constructor throws, the ??= never assigns, so that DefaultFactories
		// member stays null and the method ends before the Add. A later call tries the
		// construction again, while members filled by earlier lines keep their objects.
		table.Add(source.acg.bdu(), new SlotEntry(source.acg, DefaultFactories.ReferenceSlot122 ??= new RegistrySlot(jji)));
		table.Add(source.aan.bdu(), new SlotEntry(source.aan, DefaultFactories.ReferenceSlot149 ??= new RegistrySlot(jdx)));
		table.Add(source.xs.bdu(), new SlotEntry(source.xs, DefaultFactories.ReferenceSlot003 ??= new RegistrySlot(jnr)));
		table.Add(source.xk.bdu(), new SlotEntry(source.xk, DefaultFactories.ReferenceSlot073 ??= new RegistrySlot(jpw)));
		table.Add(source.yi.bdu(), new SlotEntry(source.yi, DefaultFactories.ReferenceSlot063 ??= new RegistrySlot(jol)));
		table.Add(source.aas.bdu(), new SlotEntry(source.aas, DefaultFactories.ReferenceSlot016 ??= new RegistrySlot(jku)));
		table.Add(source.zg.bdu(), new SlotEntry(source.zg, DefaultFactories.ReferenceSlot134 ??= new RegistrySlot(jkf)));
		table.Add(source.aeu.bdu(), new SlotEntry(source.aeu, DefaultFactories.ReferenceSlot029 ??= new RegistrySlot(jly)));
		table.Add(source.aae.bdu(), new SlotEntry(source.aae, DefaultFactories.ReferenceSlot031 ??= new RegistrySlot(jpp)));
		table.Add(source.xo.bdu(), new SlotEntry(source.xo, DefaultFactories.ReferenceSlot089 ??= new RegistrySlot(jos)));
		table.Add(source.yu.bdu(), new SlotEntry(source.yu, DefaultFactories.ReferenceSlot107 ??= new RegistrySlot(jhp)));
		table.Add(source.adp.bdu(), new SlotEntry(source.adp, DefaultFactories.ReferenceSlot009 ??= new RegistrySlot(jgd)));
		table.Add(source.abz.bdu(), new SlotEntry(source.abz, DefaultFactories.ReferenceSlot072 ??= new RegistrySlot(jno)));
		table.Add(source.abv.bdu(), new SlotEntry(source.abv, DefaultFactories.ReferenceSlot101 ??= new RegistrySlot(jnh)));
		table.Add(source.afa.bdu(), new SlotEntry(source.afa, DefaultFactories.ReferenceSlot050 ??= new RegistrySlot(jhx)));
		table.Add(source.aak.bdu(), new SlotEntry(source.aak, DefaultFactories.ReferenceSlot115 ??= new RegistrySlot(jna)));
		table.Add(source.acx.bdu(), new SlotEntry(source.acx, DefaultFactories.ReferenceSlot065 ??= new RegistrySlot(jjb)));
		table.Add(source.aeg.bdu(), new SlotEntry(source.aeg, DefaultFactories.ReferenceSlot054 ??= new RegistrySlot(jjk)));
		table.Add(source.ads.bdu(), new SlotEntry(source.ads, DefaultFactories.ReferenceSlot078 ??= new RegistrySlot(jnj)));
		table.Add(source.abg.bdu(), new SlotEntry(source.abg, DefaultFactories.ReferenceSlot205 ??= new RegistrySlot(jfu)));
		// The order of the lines matters only when something fails. It decides which line throws
		// first on a clashing key and which DefaultFactories members have been filled by then.
		// Lookups by key do not depend on it.
		table.Add(source.acf.bdu(), new SlotEntry(source.acf, DefaultFactories.ReferenceSlot092 ??= new RegistrySlot(joq)));
		table.Add(source.ael.bdu(), new SlotEntry(source.ael, DefaultFactories.ReferenceSlot190 ??= new RegistrySlot(jdv)));
		table.Add(source.afb.bdu(), new SlotEntry(source.afb, DefaultFactories.ReferenceSlot102 ??= new RegistrySlot(jlk)));
		table.Add(source.aap.bdu(), new SlotEntry(source.aap, DefaultFactories.ReferenceSlot111 ??= new RegistrySlot(jkg)));
		table.Add(source.yo.bdu(), new SlotEntry(source.yo, DefaultFactories.ReferenceSlot105 ??= new RegistrySlot(jda)));
		table.Add(source.xx.bdu(), new SlotEntry(source.xx, DefaultFactories.ReferenceSlot194 ??= new RegistrySlot(jhq)));
		table.Add(source.aex.bdu(), new SlotEntry(source.aex, DefaultFactories.ReferenceSlot014 ??= new RegistrySlot(jha)));
		table.Add(source.aav.bdu(), new SlotEntry(source.aav, DefaultFactories.ReferenceSlot145 ??= new RegistrySlot(jqc)));
		table.Add(source.xj.bdu(), new SlotEntry(source.xj, DefaultFactories.ReferenceSlot184 ??= new RegistrySlot(jgi)));
		table.Add(source.xv.bdu(), new SlotEntry(source.xv, DefaultFactories.ReferenceSlot112 ??= new RegistrySlot(jkp)));
		table.Add(source.afk.bdu(), new SlotEntry(source.afk, DefaultFactories.ReferenceSlot136 ??= new RegistrySlot(jjl)));
		table.Add(source.xy.bdu(), new SlotEntry(source.xy, DefaultFactories.ReferenceSlot166 ??= new RegistrySlot(jmi)));
		table.Add(source.afl.bdu(), new SlotEntry(source.afl, DefaultFactories.ReferenceSlot139 ??= new RegistrySlot(jfb)));
		table.Add(source.acb.bdu(), new SlotEntry(source.acb, DefaultFactories.ReferenceSlot193 ??= new RegistrySlot(jof)));
		table.Add(source.aaa.bdu(), new SlotEntry(source.aaa, DefaultFactories.ReferenceSlot180 ??= new RegistrySlot(jlx)));
		table.Add(source.aep.bdu(), new SlotEntry(source.aep, DefaultFactories.ReferenceSlot025 ??= new RegistrySlot(jhh)));
		table.Add(source.afo.bdu(), new SlotEntry(source.afo, DefaultFactories.ReferenceSlot069 ??= new RegistrySlot(jho)));
		table.Add(source.abx.bdu(), new SlotEntry(source.abx, DefaultFactories.ReferenceSlot131 ??= new RegistrySlot(jgx)));
		table.Add(source.adc.bdu(), new SlotEntry(source.adc, DefaultFactories.ReferenceSlot178 ??= new RegistrySlot(jij)));
		table.Add(source.abq.bdu(), new SlotEntry(source.abq, DefaultFactories.ReferenceSlot076 ??= new RegistrySlot(jpr)));
		table.Add(source.yv.bdu(), new SlotEntry(source.yv, DefaultFactories.ReferenceSlot097 ??= new RegistrySlot(joz)));
		table.Add(source.abc.bdu(), new SlotEntry(source.abc, DefaultFactories.ReferenceSlot034 ??= new RegistrySlot(jks)));
		table.Add(source.adb.bdu(), new SlotEntry(source.adb, DefaultFactories.ReferenceSlot001 ??= new RegistrySlot(jml)));
		table.Add(source.aai.bdu(), new SlotEntry(source.aai, DefaultFactories.ReferenceSlot142 ??= new RegistrySlot(jov)));
		table.Add(source.aec.bdu(), new SlotEntry(source.aec, DefaultFactories.ReferenceSlot091 ??= new RegistrySlot(jgo)));
		table.Add(source.aao.bdu(), new SlotEntry(source.aao, DefaultFactories.ReferenceSlot185 ??= new RegistrySlot(jgt)));
		table.Add(source.adl.bdu(), new SlotEntry(source.adl, DefaultFactories.ReferenceSlot060 ??= new RegistrySlot(jif)));
		table.Add(source.adi.bdu(), new SlotEntry(source.adi, DefaultFactories.ReferenceSlot020 ??= new RegistrySlot(jqb)));
		table.Add(source.abo.bdu(), new SlotEntry(source.abo, DefaultFactories.ReferenceSlot109 ??= new RegistrySlot(jkk)));
		table.Add(source.zn.bdu(), new SlotEntry(source.zn, DefaultFactories.ReferenceSlot059 ??= new RegistrySlot(jon)));
		table.Add(source.acy.bdu(), new SlotEntry(source.acy, DefaultFactories.ReferenceSlot158 ??= new RegistrySlot(jfx)));
		table.Add(source.acv.bdu(), new SlotEntry(source.acv, DefaultFactories.ReferenceSlot175 ??= new RegistrySlot(jjy)));
		table.Add(source.aam.bdu(), new SlotEntry(source.aam, DefaultFactories.ReferenceSlot127 ??= new RegistrySlot(jen)));
		table.Add(source.abu.bdu(), new SlotEntry(source.abu, DefaultFactories.ReferenceSlot170 ??= new RegistrySlot(jcy)));
		table.Add(source.aag.bdu(), new SlotEntry(source.aag, DefaultFactories.ReferenceSlot200 ??= new RegistrySlot(jew)));
		table.Add(source.aaf.bdu(), new SlotEntry(source.aaf, DefaultFactories.ReferenceSlot182 ??= new RegistrySlot(jju)));
		table.Add(source.aen.bdu(), new SlotEntry(source.aen, DefaultFactories.ReferenceSlot100 ??= new RegistrySlot(jnt)));
		table.Add(source.aes.bdu(), new SlotEntry(source.aes, DefaultFactories.ReferenceSlot152 ??= new RegistrySlot(jkm)));
		table.Add(source.aci.bdu(), new SlotEntry(source.aci, DefaultFactories.ReferenceSlot187 ??= new RegistrySlot(jdy)));
		table.Add(source.adh.bdu(), new SlotEntry(source.adh, DefaultFactories.ReferenceSlot048 ??= new RegistrySlot(jjz)));
		table.Add(source.aeq.bdu(), new SlotEntry(source.aeq, DefaultFactories.ReferenceSlot022 ??= new RegistrySlot(joc)));
		table.Add(source.aat.bdu(), new SlotEntry(source.aat, DefaultFactories.ReferenceSlot106 ??= new RegistrySlot(jje)));
		table.Add(source.zj.bdu(), new SlotEntry(source.zj, DefaultFactories.ReferenceSlot056 ??= new RegistrySlot(jkw)));
		table.Add(source.aba.bdu(), new SlotEntry(source.aba, DefaultFactories.ReferenceSlot062 ??= new RegistrySlot(jgu)));
		table.Add(source.aax.bdu(), new SlotEntry(source.aax, DefaultFactories.ReferenceSlot045 ??= new RegistrySlot(jcv)));
		table.Add(source.aeo.bdu(), new SlotEntry(source.aeo, DefaultFactories.ReferenceSlot153 ??= new RegistrySlot(joe)));
		table.Add(source.xw.bdu(), new SlotEntry(source.xw, DefaultFactories.ReferenceSlot043 ??= new RegistrySlot(jdu)));
		table.Add(source.aej.bdu(), new SlotEntry(source.aej, DefaultFactories.ReferenceSlot132 ??= new RegistrySlot(jed)));
		table.Add(source.aaq.bdu(), new SlotEntry(source.aaq, DefaultFactories.ReferenceSlot202 ??= new RegistrySlot(jqk)));
		table.Add(source.aeh.bdu(), new SlotEntry(source.aeh, DefaultFactories.ReferenceSlot023 ??= new RegistrySlot(jff)));
		table.Add(source.acw.bdu(), new SlotEntry(source.acw, DefaultFactories.ReferenceSlot095 ??= new RegistrySlot(jdh)));
		table.Add(source.adt.bdu(), new SlotEntry(source.adt, DefaultFactories.ReferenceSlot013 ??= new RegistrySlot(jlq)));
		table.Add(source.adw.bdu(), new SlotEntry(source.adw, DefaultFactories.ReferenceSlot167 ??= new RegistrySlot(jfp)));
		table.Add(source.acc.bdu(), new SlotEntry(source.acc, DefaultFactories.ReferenceSlot086 ??= new RegistrySlot(jjv)));
		// After this last Add the table holds 205 entries, provided no earlier Add threw. A
		// clashing key here would still leave every ReferenceSlot member named in the list filled,
		// because this line's ??= runs before its Add, but no table would be returned.
		table.Add(source.aff.bdu(), new SlotEntry(source.aff, DefaultFactories.ReferenceSlot192 ??= new RegistrySlot(jfn)));

		// The dictionary is created inside this call and handed only to the caller, so adding or
		// removing keys in it changes no other table. The RegistrySlot objects passed into its
		// entries are the shared ones cached in DefaultFactories.
		return table;
	}
}
