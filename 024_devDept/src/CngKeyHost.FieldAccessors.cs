/*
 * Builds a lookup table from integer keys to accessor objects for one TypeDescriptor.
 * BuildFieldAccessors reads a fixed list of FieldDescriptor members of the given descriptor and
 * asks each one for its key through eex(). It stores a FieldAccessor that pairs that descriptor
 * with a ContextCallback bound to a method of CngKeyHost. Nothing is kept in the class afterwards,
 * so each call builds a new 205-entry dictionary that the caller owns. Keys must be unique across
 * all 205 descriptors, because Dictionary.Add throws on a repeated key.
 */
using System.Collections.Generic;

internal sealed partial class CngKeyHost
{
	/// <summary>
	/// Fills the table in one straight pass with no branches or loops. The parameter a supplies
	/// every descriptor. The callbacks are method groups used inside a static method, so they can
	/// only bind to static methods. If a member read or an eex() call throws, or two keys collide,
	/// the exception leaves this method and the partly filled dictionary is simply dropped.
	/// </summary>
	private static Dictionary<int, FieldAccessor> BuildFieldAccessors(TypeDescriptor a)
	{
		// The capacity of 256 is above the 205 entries added below (30 in the first run and 175 in
		// the second). The dictionary therefore never has to grow while it is being filled, and at
		// least 51 more entries could be added before any growth.
		Dictionary<int, FieldAccessor> dictionary = new Dictionary<int, FieldAccessor>(256);
		// The local only carries the descriptor whose key is read next. The FieldAccessor on the
		// same line reads the member from a again. Key and stored descriptor match only as long as
		// both reads of a member give the same object.
		FieldDescriptor descriptor = a.dzg;

		// Worked case: looking up the int returned by a.dzg.eex() finds the accessor that holds
		// a.dzg together with a callback bound to aikh. Every later line follows the same key,
		// descriptor and callback pattern.
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dzg, new ContextCallback(aikh)));
		// Each reassignment of descriptor feeds only the eex() call on the line after it. Moving
		// or dropping one of these assignments would key the next entry by the previous
		// descriptor, and Add would then throw because that key is already present.
		descriptor = a.dvn;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dvn, new ContextCallback(aicb)));
		descriptor = a.dtu;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dtu, new ContextCallback(aiay)));
		descriptor = a.dvg;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dvg, new ContextCallback(aijr)));
		descriptor = a.dwl;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dwl, new ContextCallback(ailq)));
		descriptor = a.duy;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.duy, new ContextCallback(aidh)));
		descriptor = a.dui;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dui, new ContextCallback(aiid)));
		descriptor = a.dtr;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dtr, new ContextCallback(aijs)));
		descriptor = a.dyf;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dyf, new ContextCallback(aint)));
		descriptor = a.dtd;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dtd, new ContextCallback(aicq)));
		descriptor = a.dzc;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dzc, new ContextCallback(aijv)));
		descriptor = a.dwo;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dwo, new ContextCallback(aigr)));
		descriptor = a.duh;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.duh, new ContextCallback(aibj)));
		descriptor = a.dxu;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dxu, new ContextCallback(aibf)));
		descriptor = a.dud;
		// Partway through the first run, 15 entries are in the table once this line has run. The
		// order of the lines has no effect on later lookups, since retrieval goes by key.
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dud, new ContextCallback(aimc)));
		descriptor = a.dvq;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dvq, new ContextCallback(aiku)));
		descriptor = a.dry;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dry, new ContextCallback(aibq)));
		descriptor = a.dtj;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dtj, new ContextCallback(aims)));
		descriptor = a.dux;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dux, new ContextCallback(ainc)));
		descriptor = a.dwe;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dwe, new ContextCallback(aihv)));
		descriptor = a.dwv;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dwv, new ContextCallback(aigw)));
		descriptor = a.ead;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.ead, new ContextCallback(aigt)));
		descriptor = a.duz;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.duz, new ContextCallback(aiij)));
		descriptor = a.duw;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.duw, new ContextCallback(aino)));
		descriptor = a.dwp;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dwp, new ContextCallback(aikf)));
		descriptor = a.dyg;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dyg, new ContextCallback(aicw)));
		descriptor = a.dxd;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dxd, new ContextCallback(aidk)));
		descriptor = a.dyy;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dyy, new ContextCallback(aieq)));
		descriptor = a.dwc;
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.dwc, new ContextCallback(aidm)));
		descriptor = a.eab;
		// Last entry of the first run; the table holds 30 entries at this point.
		dictionary.Add(descriptor.eex(), new FieldAccessor(a.eab, new ContextCallback(aimz)));

		// From here on, the key is read straight from the member instead of through the local.
		// This gives the same key as the earlier pattern. The two runs differ only in form, and
		// their entries share the one table and the same rule against repeated keys.
		dictionary.Add(a.dur.eex(), new FieldAccessor(a.dur, new ContextCallback(aife)));
		dictionary.Add(a.dvy.eex(), new FieldAccessor(a.dvy, new ContextCallback(aids)));
		dictionary.Add(a.dub.eex(), new FieldAccessor(a.dub, new ContextCallback(aicl)));
		dictionary.Add(a.dus.eex(), new FieldAccessor(a.dus, new ContextCallback(aini)));
		dictionary.Add(a.duj.eex(), new FieldAccessor(a.duj, new ContextCallback(aihy)));
		dictionary.Add(a.dzx.eex(), new FieldAccessor(a.dzx, new ContextCallback(aifz)));
		dictionary.Add(a.dsr.eex(), new FieldAccessor(a.dsr, new ContextCallback(aimh)));
		dictionary.Add(a.dwq.eex(), new FieldAccessor(a.dwq, new ContextCallback(aink)));
		dictionary.Add(a.dyq.eex(), new FieldAccessor(a.dyq, new ContextCallback(aile)));
		dictionary.Add(a.dwr.eex(), new FieldAccessor(a.dwr, new ContextCallback(aidn)));
		dictionary.Add(a.dyj.eex(), new FieldAccessor(a.dyj, new ContextCallback(aihn)));
		dictionary.Add(a.dvt.eex(), new FieldAccessor(a.dvt, new ContextCallback(aiic)));
		dictionary.Add(a.dzm.eex(), new FieldAccessor(a.dzm, new ContextCallback(aicn)));
		dictionary.Add(a.dwi.eex(), new FieldAccessor(a.dwi, new ContextCallback(aimj)));
		dictionary.Add(a.dvw.eex(), new FieldAccessor(a.dvw, new ContextCallback(aina)));
		dictionary.Add(a.dsi.eex(), new FieldAccessor(a.dsi, new ContextCallback(aida)));
		dictionary.Add(a.dvz.eex(), new FieldAccessor(a.dvz, new ContextCallback(ailu)));
		dictionary.Add(a.dsk.eex(), new FieldAccessor(a.dsk, new ContextCallback(aika)));
		dictionary.Add(a.eac.eex(), new FieldAccessor(a.eac, new ContextCallback(aihc)));
		dictionary.Add(a.dxn.eex(), new FieldAccessor(a.dxn, new ContextCallback(ailw)));
		dictionary.Add(a.dsc.eex(), new FieldAccessor(a.dsc, new ContextCallback(aigv)));
		dictionary.Add(a.dvb.eex(), new FieldAccessor(a.dvb, new ContextCallback(aief)));
		dictionary.Add(a.dto.eex(), new FieldAccessor(a.dto, new ContextCallback(aijj)));
		dictionary.Add(a.dxv.eex(), new FieldAccessor(a.dxv, new ContextCallback(aiat)));
		dictionary.Add(a.duv.eex(), new FieldAccessor(a.duv, new ContextCallback(aikc)));
		dictionary.Add(a.dxm.eex(), new FieldAccessor(a.dxm, new ContextCallback(aiga)));
		dictionary.Add(a.dtx.eex(), new FieldAccessor(a.dtx, new ContextCallback(aiet)));
		dictionary.Add(a.dwz.eex(), new FieldAccessor(a.dwz, new ContextCallback(aiel)));
		dictionary.Add(a.dsw.eex(), new FieldAccessor(a.dsw, new ContextCallback(aijf)));
		// A line can be moved anywhere in the list without changing the returned table, provided
		// no key is repeated. If a key is repeated, the order only decides which of the two
		// duplicates makes Add throw.
		dictionary.Add(a.duo.eex(), new FieldAccessor(a.duo, new ContextCallback(aifl)));
		dictionary.Add(a.dso.eex(), new FieldAccessor(a.dso, new ContextCallback(aibh)));
		dictionary.Add(a.dzn.eex(), new FieldAccessor(a.dzn, new ContextCallback(ailf)));
		dictionary.Add(a.dsj.eex(), new FieldAccessor(a.dsj, new ContextCallback(aijm)));
		dictionary.Add(a.dtg.eex(), new FieldAccessor(a.dtg, new ContextCallback(aieo)));
		dictionary.Add(a.dxr.eex(), new FieldAccessor(a.dxr, new ContextCallback(aica)));
		dictionary.Add(a.dxk.eex(), new FieldAccessor(a.dxk, new ContextCallback(aimm)));
		dictionary.Add(a.dsv.eex(), new FieldAccessor(a.dsv, new ContextCallback(ailv)));
		dictionary.Add(a.dva.eex(), new FieldAccessor(a.dva, new ContextCallback(aidc)));
		dictionary.Add(a.dze.eex(), new FieldAccessor(a.dze, new ContextCallback(aidf)));
		dictionary.Add(a.dwy.eex(), new FieldAccessor(a.dwy, new ContextCallback(aiob)));
		dictionary.Add(a.dxb.eex(), new FieldAccessor(a.dxb, new ContextCallback(aiik)));
		dictionary.Add(a.dyo.eex(), new FieldAccessor(a.dyo, new ContextCallback(aicc)));
		dictionary.Add(a.dsa.eex(), new FieldAccessor(a.dsa, new ContextCallback(aidw)));
		dictionary.Add(a.dvo.eex(), new FieldAccessor(a.dvo, new ContextCallback(aieg)));
		dictionary.Add(a.dwd.eex(), new FieldAccessor(a.dwd, new ContextCallback(aibc)));
		dictionary.Add(a.dwn.eex(), new FieldAccessor(a.dwn, new ContextCallback(aikm)));
		dictionary.Add(a.dvc.eex(), new FieldAccessor(a.dvc, new ContextCallback(aies)));
		dictionary.Add(a.dvj.eex(), new FieldAccessor(a.dvj, new ContextCallback(aiew)));
		dictionary.Add(a.dse.eex(), new FieldAccessor(a.dse, new ContextCallback(ainq)));
		dictionary.Add(a.dts.eex(), new FieldAccessor(a.dts, new ContextCallback(aibt)));
		dictionary.Add(a.dzj.eex(), new FieldAccessor(a.dzj, new ContextCallback(aikn)));
		dictionary.Add(a.dzb.eex(), new FieldAccessor(a.dzb, new ContextCallback(aiiz)));
		dictionary.Add(a.dsu.eex(), new FieldAccessor(a.dsu, new ContextCallback(aigf)));
		dictionary.Add(a.dyr.eex(), new FieldAccessor(a.dyr, new ContextCallback(aild)));
		dictionary.Add(a.dzz.eex(), new FieldAccessor(a.dzz, new ContextCallback(aihh)));
		dictionary.Add(a.dtw.eex(), new FieldAccessor(a.dtw, new ContextCallback(ainy)));
		dictionary.Add(a.dzf.eex(), new FieldAccessor(a.dzf, new ContextCallback(aijt)));
		dictionary.Add(a.dsp.eex(), new FieldAccessor(a.dsp, new ContextCallback(ailn)));
		dictionary.Add(a.dsb.eex(), new FieldAccessor(a.dsb, new ContextCallback(aidd)));
		// Only keys are checked for uniqueness, and Add is what checks them. Nothing here stops
		// two entries from binding the same callback method or holding equal descriptors, as long
		// as their eex() values differ.
		dictionary.Add(a.dxi.eex(), new FieldAccessor(a.dxi, new ContextCallback(aieb)));
		dictionary.Add(a.dxf.eex(), new FieldAccessor(a.dxf, new ContextCallback(ailh)));
		dictionary.Add(a.dzs.eex(), new FieldAccessor(a.dzs, new ContextCallback(aiia)));
		dictionary.Add(a.dtf.eex(), new FieldAccessor(a.dtf, new ContextCallback(aima)));
		dictionary.Add(a.dzi.eex(), new FieldAccessor(a.dzi, new ContextCallback(aiau)));
		dictionary.Add(a.dye.eex(), new FieldAccessor(a.dye, new ContextCallback(aiaz)));
		dictionary.Add(a.dww.eex(), new FieldAccessor(a.dww, new ContextCallback(aifm)));
		dictionary.Add(a.dzp.eex(), new FieldAccessor(a.dzp, new ContextCallback(aiju)));
		dictionary.Add(a.dzt.eex(), new FieldAccessor(a.dzt, new ContextCallback(aikv)));
		dictionary.Add(a.dug.eex(), new FieldAccessor(a.dug, new ContextCallback(aihq)));
		dictionary.Add(a.drx.eex(), new FieldAccessor(a.drx, new ContextCallback(aiei)));
		dictionary.Add(a.dxw.eex(), new FieldAccessor(a.dxw, new ContextCallback(ailg)));
		dictionary.Add(a.duk.eex(), new FieldAccessor(a.duk, new ContextCallback(ainh)));
		dictionary.Add(a.dyh.eex(), new FieldAccessor(a.dyh, new ContextCallback(aijc)));
		dictionary.Add(a.dtn.eex(), new FieldAccessor(a.dtn, new ContextCallback(aidr)));
		dictionary.Add(a.dxp.eex(), new FieldAccessor(a.dxp, new ContextCallback(aifg)));
		dictionary.Add(a.dxe.eex(), new FieldAccessor(a.dxe, new ContextCallback(aibw)));
		dictionary.Add(a.due.eex(), new FieldAccessor(a.due, new ContextCallback(aicr)));
		dictionary.Add(a.dvi.eex(), new FieldAccessor(a.dvi, new ContextCallback(aiek)));
		dictionary.Add(a.eaa.eex(), new FieldAccessor(a.eaa, new ContextCallback(aidi)));
		// Changing the method name on one line rebinds the callback for that key only. The entry's
		// key and descriptor stay tied to the member read on the same line, so the name and the
		// member must be edited together when an entry moves to another field.
		dictionary.Add(a.dyx.eex(), new FieldAccessor(a.dyx, new ContextCallback(aiip)));
		dictionary.Add(a.dwk.eex(), new FieldAccessor(a.dwk, new ContextCallback(aifr)));
		dictionary.Add(a.dyw.eex(), new FieldAccessor(a.dyw, new ContextCallback(aiho)));
		dictionary.Add(a.dwt.eex(), new FieldAccessor(a.dwt, new ContextCallback(aimf)));
		dictionary.Add(a.dtz.eex(), new FieldAccessor(a.dtz, new ContextCallback(aikw)));
		dictionary.Add(a.dws.eex(), new FieldAccessor(a.dws, new ContextCallback(aiea)));
		dictionary.Add(a.dvh.eex(), new FieldAccessor(a.dvh, new ContextCallback(aiam)));
		dictionary.Add(a.dta.eex(), new FieldAccessor(a.dta, new ContextCallback(aibm)));
		dictionary.Add(a.dya.eex(), new FieldAccessor(a.dya, new ContextCallback(aigm)));
		dictionary.Add(a.dvp.eex(), new FieldAccessor(a.dvp, new ContextCallback(aiej)));
		dictionary.Add(a.dvr.eex(), new FieldAccessor(a.dvr, new ContextCallback(aikz)));
		dictionary.Add(a.dvf.eex(), new FieldAccessor(a.dvf, new ContextCallback(aibb)));
		dictionary.Add(a.dzl.eex(), new FieldAccessor(a.dzl, new ContextCallback(aifw)));
		dictionary.Add(a.dyz.eex(), new FieldAccessor(a.dyz, new ContextCallback(aijg)));
		dictionary.Add(a.dsm.eex(), new FieldAccessor(a.dsm, new ContextCallback(aibu)));
		dictionary.Add(a.dyn.eex(), new FieldAccessor(a.dyn, new ContextCallback(aimr)));
		dictionary.Add(a.dsd.eex(), new FieldAccessor(a.dsd, new ContextCallback(aias)));
		dictionary.Add(a.dzv.eex(), new FieldAccessor(a.dzv, new ContextCallback(aigg)));
		dictionary.Add(a.dyk.eex(), new FieldAccessor(a.dyk, new ContextCallback(aigi)));
		dictionary.Add(a.dzy.eex(), new FieldAccessor(a.dzy, new ContextCallback(aiog)));
		dictionary.Add(a.dtq.eex(), new FieldAccessor(a.dtq, new ContextCallback(aigx)));
		dictionary.Add(a.dwf.eex(), new FieldAccessor(a.dwf, new ContextCallback(aiil)));
		dictionary.Add(a.dzq.eex(), new FieldAccessor(a.dzq, new ContextCallback(aidt)));
		dictionary.Add(a.dtp.eex(), new FieldAccessor(a.dtp, new ContextCallback(aibd)));
		dictionary.Add(a.duu.eex(), new FieldAccessor(a.duu, new ContextCallback(aikp)));
		dictionary.Add(a.dsh.eex(), new FieldAccessor(a.dsh, new ContextCallback(ailm)));
		dictionary.Add(a.dtl.eex(), new FieldAccessor(a.dtl, new ContextCallback(aimp)));
		dictionary.Add(a.dys.eex(), new FieldAccessor(a.dys, new ContextCallback(ains)));
		dictionary.Add(a.dut.eex(), new FieldAccessor(a.dut, new ContextCallback(aiex)));
		dictionary.Add(a.dyp.eex(), new FieldAccessor(a.dyp, new ContextCallback(ailx)));
		// Each new ContextCallback is a separate delegate instance. Entries therefore never share
		// a delegate object, even when they bind the same method.
		dictionary.Add(a.dup.eex(), new FieldAccessor(a.dup, new ContextCallback(aieh)));
		dictionary.Add(a.dty.eex(), new FieldAccessor(a.dty, new ContextCallback(aibp)));
		dictionary.Add(a.dxa.eex(), new FieldAccessor(a.dxa, new ContextCallback(ainr)));
		dictionary.Add(a.dsl.eex(), new FieldAccessor(a.dsl, new ContextCallback(aioa)));
		dictionary.Add(a.dym.eex(), new FieldAccessor(a.dym, new ContextCallback(aigy)));
		dictionary.Add(a.dvx.eex(), new FieldAccessor(a.dvx, new ContextCallback(aikr)));
		dictionary.Add(a.dyi.eex(), new FieldAccessor(a.dyi, new ContextCallback(aimi)));
		dictionary.Add(a.dss.eex(), new FieldAccessor(a.dss, new ContextCallback(aicz)));
		dictionary.Add(a.dxx.eex(), new FieldAccessor(a.dxx, new ContextCallback(aioe)));
		dictionary.Add(a.dsg.eex(), new FieldAccessor(a.dsg, new ContextCallback(aiiu)));
		dictionary.Add(a.dvu.eex(), new FieldAccessor(a.dvu, new ContextCallback(aicp)));
		dictionary.Add(a.dyu.eex(), new FieldAccessor(a.dyu, new ContextCallback(aiks)));
		dictionary.Add(a.dvd.eex(), new FieldAccessor(a.dvd, new ContextCallback(aihu)));
		dictionary.Add(a.dyl.eex(), new FieldAccessor(a.dyl, new ContextCallback(aigk)));
		dictionary.Add(a.drz.eex(), new FieldAccessor(a.drz, new ContextCallback(aigo)));
		dictionary.Add(a.dtt.eex(), new FieldAccessor(a.dtt, new ContextCallback(aily)));
		dictionary.Add(a.dun.eex(), new FieldAccessor(a.dun, new ContextCallback(aier)));
		dictionary.Add(a.dvm.eex(), new FieldAccessor(a.dvm, new ContextCallback(aiec)));
		dictionary.Add(a.dzd.eex(), new FieldAccessor(a.dzd, new ContextCallback(aibk)));
		dictionary.Add(a.dxt.eex(), new FieldAccessor(a.dxt, new ContextCallback(aiii)));
		// To add a field, append one more line of this form using a member whose eex() value is
		// not already a key. With the capacity set above, the table keeps its no-growth fill up to
		// 256 entries.
		dictionary.Add(a.dsn.eex(), new FieldAccessor(a.dsn, new ContextCallback(aimn)));
		dictionary.Add(a.drw.eex(), new FieldAccessor(a.drw, new ContextCallback(aiit)));
		dictionary.Add(a.dtm.eex(), new FieldAccessor(a.dtm, new ContextCallback(aiiq)));
		dictionary.Add(a.dxg.eex(), new FieldAccessor(a.dxg, new ContextCallback(aikk)));
		dictionary.Add(a.dzu.eex(), new FieldAccessor(a.dzu, new ContextCallback(aibi)));
		dictionary.Add(a.dwu.eex(), new FieldAccessor(a.dwu, new ContextCallback(aijz)));
		dictionary.Add(a.dtb.eex(), new FieldAccessor(a.dtb, new ContextCallback(aiiw)));
		dictionary.Add(a.dua.eex(), new FieldAccessor(a.dua, new ContextCallback(aicg)));
		dictionary.Add(a.dwj.eex(), new FieldAccessor(a.dwj, new ContextCallback(ainl)));
		dictionary.Add(a.dxs.eex(), new FieldAccessor(a.dxs, new ContextCallback(aigq)));
		dictionary.Add(a.dzk.eex(), new FieldAccessor(a.dzk, new ContextCallback(aifc)));
		dictionary.Add(a.dxl.eex(), new FieldAccessor(a.dxl, new ContextCallback(aiim)));
		dictionary.Add(a.dzw.eex(), new FieldAccessor(a.dzw, new ContextCallback(aigp)));
		dictionary.Add(a.dwx.eex(), new FieldAccessor(a.dwx, new ContextCallback(ainm)));
		dictionary.Add(a.duc.eex(), new FieldAccessor(a.duc, new ContextCallback(aimy)));
		dictionary.Add(a.dtc.eex(), new FieldAccessor(a.dtc, new ContextCallback(aigz)));
		dictionary.Add(a.duf.eex(), new FieldAccessor(a.duf, new ContextCallback(aind)));
		dictionary.Add(a.dyt.eex(), new FieldAccessor(a.dyt, new ContextCallback(aiod)));
		dictionary.Add(a.dxy.eex(), new FieldAccessor(a.dxy, new ContextCallback(aieu)));
		dictionary.Add(a.dsz.eex(), new FieldAccessor(a.dsz, new ContextCallback(aick)));
		dictionary.Add(a.dve.eex(), new FieldAccessor(a.dve, new ContextCallback(aijn)));
		dictionary.Add(a.dsy.eex(), new FieldAccessor(a.dsy, new ContextCallback(aiig)));
		dictionary.Add(a.dxq.eex(), new FieldAccessor(a.dxq, new ContextCallback(ails)));
		dictionary.Add(a.dza.eex(), new FieldAccessor(a.dza, new ContextCallback(aibn)));
		dictionary.Add(a.dul.eex(), new FieldAccessor(a.dul, new ContextCallback(aifb)));
		dictionary.Add(a.dth.eex(), new FieldAccessor(a.dth, new ContextCallback(aige)));
		dictionary.Add(a.dxh.eex(), new FieldAccessor(a.dxh, new ContextCallback(aigl)));
		dictionary.Add(a.dsq.eex(), new FieldAccessor(a.dsq, new ContextCallback(ainz)));
		dictionary.Add(a.dvk.eex(), new FieldAccessor(a.dvk, new ContextCallback(aich)));
		dictionary.Add(a.dtv.eex(), new FieldAccessor(a.dtv, new ContextCallback(aijl)));
		dictionary.Add(a.dvv.eex(), new FieldAccessor(a.dvv, new ContextCallback(aiht)));
		dictionary.Add(a.dwa.eex(), new FieldAccessor(a.dwa, new ContextCallback(ainj)));
		dictionary.Add(a.dvl.eex(), new FieldAccessor(a.dvl, new ContextCallback(aiio)));
		dictionary.Add(a.dtk.eex(), new FieldAccessor(a.dtk, new ContextCallback(ainx)));
		dictionary.Add(a.dxc.eex(), new FieldAccessor(a.dxc, new ContextCallback(aifa)));
		dictionary.Add(a.dwh.eex(), new FieldAccessor(a.dwh, new ContextCallback(aiji)));
		dictionary.Add(a.dsf.eex(), new FieldAccessor(a.dsf, new ContextCallback(aiir)));
		dictionary.Add(a.dwb.eex(), new FieldAccessor(a.dwb, new ContextCallback(aijy)));
		dictionary.Add(a.dyv.eex(), new FieldAccessor(a.dyv, new ContextCallback(aifd)));
		dictionary.Add(a.dzr.eex(), new FieldAccessor(a.dzr, new ContextCallback(aifs)));
		dictionary.Add(a.dwg.eex(), new FieldAccessor(a.dwg, new ContextCallback(ailr)));
		dictionary.Add(a.dyb.eex(), new FieldAccessor(a.dyb, new ContextCallback(aibx)));
		dictionary.Add(a.dsx.eex(), new FieldAccessor(a.dsx, new ContextCallback(aioc)));
		dictionary.Add(a.dst.eex(), new FieldAccessor(a.dst, new ContextCallback(aibo)));
		dictionary.Add(a.dzo.eex(), new FieldAccessor(a.dzo, new ContextCallback(aihk)));
		// Final entry; the table now holds 205 entries, 175 of them added by the direct-read run.
		dictionary.Add(a.duq.eex(), new FieldAccessor(a.duq, new ContextCallback(aijh)));

		// The dictionary is returned as it is, not copied or wrapped, so the caller receives a
		// mutable table and can still add or remove entries.
		return dictionary;
	}
}
