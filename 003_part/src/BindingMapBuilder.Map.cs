/*
 * Builds a lookup table from integer keys to deg values for one EntityModel. BuildBindingMap reads
 * 205 KeyField members of the model one by one and calls dyc on each to get an int. Under that int
 * it stores a new deg built from the same KeyField and the second value named beside it. Nothing
 * is kept between calls: every call allocates and returns a fresh dictionary. The one rule the
 * code enforces is that all 205 dyc results differ, because a repeated key stops the build with an
 * exception.
 */
using System.Collections.Generic;

internal sealed partial class BindingMapBuilder
{
	/// <summary>
	/// Needs a non-null model: reading model.djh on a null model throws NullReferenceException just
	/// after the empty dictionary is allocated. Each call runs the constructor once per entry with
	/// new. So two calls never share deg instances, even for the same model, and a caller may
	/// change the returned map without touching another call's map.
	/// </summary>
	private static Dictionary<int, deg> BuildBindingMap(EntityModel model)
	{
		// The 205 entries added below fit within the initial capacity of 256. The table is
		// therefore sized once and not grown while it is filled. If more pairs are added later and
		// the count passes the capacity, the dictionary still grows on its own; only the up-front
		// sizing stops covering every entry.
		Dictionary<int, deg> dictionary = new Dictionary<int, deg>(256);
		// The local only carries the KeyField long enough to compute its int key. The deg on the
		// next line is built from a second read of model.djh, not from this local.
		KeyField key = model.djh;
		// Dictionary.Add throws ArgumentException when the key is already present. If any two
		// KeyFields in this method give the same dyc value, the build aborts at the second of
		// them. The partly filled dictionary is then dropped, because it is only returned at the
		// end.
		dictionary.Add(key.dyc(), new deg(model.djh, aooz));
		// The same local is reassigned for each of the first 30 pairs. Every pair in this group
		// keeps the same shape: compute the int from the local, then build the deg from the model
		// member read again.
		key = model.dim;
		dictionary.Add(key.dyc(), new deg(model.dim, aopf));
		key = model.dju;
		dictionary.Add(key.dyc(), new deg(model.dju, aowj));
		key = model.dgw;
		dictionary.Add(key.dyc(), new deg(model.dgw, aoyr));
		key = model.dlk;
		dictionary.Add(key.dyc(), new deg(model.dlk, aown));
		key = model.dfk;
		dictionary.Add(key.dyc(), new deg(model.dfk, aotm));
		key = model.dlp;
		dictionary.Add(key.dyc(), new deg(model.dlp, aool));
		key = model.dhd;
		dictionary.Add(key.dyc(), new deg(model.dhd, aowd));
		key = model.dlx;
		dictionary.Add(key.dyc(), new deg(model.dlx, aonj));
		key = model.dnh;
		dictionary.Add(key.dyc(), new deg(model.dnh, aoyw));
		key = model.dkr;
		dictionary.Add(key.dyc(), new deg(model.dkr, aost));
		key = model.dkp;
		dictionary.Add(key.dyc(), new deg(model.dkp, aovv));
		key = model.dhl;
		dictionary.Add(key.dyc(), new deg(model.dhl, aomh));
		key = model.dhe;
		dictionary.Add(key.dyc(), new deg(model.dhe, aots));
		key = model.dii;
		dictionary.Add(key.dyc(), new deg(model.dii, aopc));
		key = model.dgv;
		dictionary.Add(key.dyc(), new deg(model.dgv, aosy));
		key = model.dfm;
		dictionary.Add(key.dyc(), new deg(model.dfm, aopm));
		key = model.dhq;
		dictionary.Add(key.dyc(), new deg(model.dhq, aowb));
		key = model.dla;
		dictionary.Add(key.dyc(), new deg(model.dla, aows));
		key = model.dmi;
		dictionary.Add(key.dyc(), new deg(model.dmi, aomm));
		key = model.djg;
		dictionary.Add(key.dyc(), new deg(model.djg, aomb));
		key = model.dhs;
		dictionary.Add(key.dyc(), new deg(model.dhs, aoxr));
		key = model.dgo;
		dictionary.Add(key.dyc(), new deg(model.dgo, aort));
		key = model.dhb;
		dictionary.Add(key.dyc(), new deg(model.dhb, aoyf));
		key = model.dgs;
		dictionary.Add(key.dyc(), new deg(model.dgs, aooy));
		key = model.dia;
		dictionary.Add(key.dyc(), new deg(model.dia, aoqc));
		key = model.dja;
		dictionary.Add(key.dyc(), new deg(model.dja, aomz));
		key = model.dgh;
		dictionary.Add(key.dyc(), new deg(model.dgh, aoxv));
		key = model.dij;
		dictionary.Add(key.dyc(), new deg(model.dij, aowc));
		// This is the last of the 30 pairs that pass through the local. If no key repeated, the
		// dictionary holds 30 entries once this line runs.
		key = model.dko;
		dictionary.Add(key.dyc(), new deg(model.dko, aond));
		// From here the local is not used; each line reads the member twice inline. The effect is
		// the same as the group above. C# evaluates arguments left to right, so dyc runs before
		// the deg is constructed. If dyc throws, nothing is added for that pair.
		dictionary.Add(model.dmh.dyc(), new deg(model.dmh, aomx));
		// Worked example: if model.dhj.dyc() returned 42, then dictionary[42] would later yield
		// the deg built here from model.dhj and aowz. A lookup with any int that no KeyField
		// produced finds nothing.
		dictionary.Add(model.dhj.dyc(), new deg(model.dhj, aowz));
		dictionary.Add(model.dhw.dyc(), new deg(model.dhw, aomc));
		dictionary.Add(model.dlb.dyc(), new deg(model.dlb, aoyb));
		dictionary.Add(model.dfg.dyc(), new deg(model.dfg, aonc));
		dictionary.Add(model.dmx.dyc(), new deg(model.dmx, aolx));
		dictionary.Add(model.dib.dyc(), new deg(model.dib, aoyp));
		dictionary.Add(model.dkn.dyc(), new deg(model.dkn, aowa));
		dictionary.Add(model.dnd.dyc(), new deg(model.dnd, aory));
		dictionary.Add(model.dkl.dyc(), new deg(model.dkl, aovl));
		dictionary.Add(model.diu.dyc(), new deg(model.diu, aoss));
		dictionary.Add(model.dlj.dyc(), new deg(model.dlj, aowu));
		dictionary.Add(model.dmz.dyc(), new deg(model.dmz, aovj));
		dictionary.Add(model.dls.dyc(), new deg(model.dls, aovd));
		dictionary.Add(model.dnm.dyc(), new deg(model.dnm, aotz));
		dictionary.Add(model.diq.dyc(), new deg(model.diq, aovt));
		dictionary.Add(model.dml.dyc(), new deg(model.dml, aone));
		dictionary.Add(model.dnk.dyc(), new deg(model.dnk, aorg));
		dictionary.Add(model.dji.dyc(), new deg(model.dji, aonu));
		dictionary.Add(model.dlr.dyc(), new deg(model.dlr, aooo));
		dictionary.Add(model.dlt.dyc(), new deg(model.dlt, aoxl));
		dictionary.Add(model.dly.dyc(), new deg(model.dly, aowl));
		dictionary.Add(model.dkf.dyc(), new deg(model.dkf, aoya));
		dictionary.Add(model.dhn.dyc(), new deg(model.dhn, aomv));
		dictionary.Add(model.dif.dyc(), new deg(model.dif, aowg));
		dictionary.Add(model.djl.dyc(), new deg(model.djl, aoog));
		dictionary.Add(model.djk.dyc(), new deg(model.djk, aotl));
		dictionary.Add(model.dfn.dyc(), new deg(model.dfn, aonl));
		dictionary.Add(model.dmk.dyc(), new deg(model.dmk, aoua));
		dictionary.Add(model.dlq.dyc(), new deg(model.dlq, aork));
		dictionary.Add(model.dli.dyc(), new deg(model.dli, aoxs));
		dictionary.Add(model.dfu.dyc(), new deg(model.dfu, aono));
		dictionary.Add(model.djp.dyc(), new deg(model.djp, aopo));
		dictionary.Add(model.dks.dyc(), new deg(model.dks, aoyh));
		dictionary.Add(model.dki.dyc(), new deg(model.dki, aoxm));
		dictionary.Add(model.dis.dyc(), new deg(model.dis, aoow));
		dictionary.Add(model.dma.dyc(), new deg(model.dma, aosz));
		dictionary.Add(model.dgb.dyc(), new deg(model.dgb, aoym));
		dictionary.Add(model.djz.dyc(), new deg(model.djz, aovn));
		dictionary.Add(model.dgd.dyc(), new deg(model.dgd, aowt));
		dictionary.Add(model.djf.dyc(), new deg(model.djf, aonx));
		dictionary.Add(model.dkv.dyc(), new deg(model.dkv, aoop));
		dictionary.Add(model.dfr.dyc(), new deg(model.dfr, aovf));
		dictionary.Add(model.dga.dyc(), new deg(model.dga, aovh));
		dictionary.Add(model.dlm.dyc(), new deg(model.dlm, aosp));
		dictionary.Add(model.dfi.dyc(), new deg(model.dfi, aozq));
		dictionary.Add(model.dkw.dyc(), new deg(model.dkw, aona));
		dictionary.Add(model.dfp.dyc(), new deg(model.dfp, aopp));
		dictionary.Add(model.dgm.dyc(), new deg(model.dgm, aova));
		dictionary.Add(model.dgc.dyc(), new deg(model.dgc, aovk));
		dictionary.Add(model.dmg.dyc(), new deg(model.dmg, aorx));
		// Lookups depend only on each KeyField's dyc value, not on where its line sits. Reordering
		// these lines changes no lookup result. It only changes which line throws first when two
		// keys collide.
		dictionary.Add(model.dgy.dyc(), new deg(model.dgy, aouw));
		dictionary.Add(model.dhk.dyc(), new deg(model.dhk, aosg));
		dictionary.Add(model.dhf.dyc(), new deg(model.dhf, aoyl));
		dictionary.Add(model.dlh.dyc(), new deg(model.dlh, aopv));
		dictionary.Add(model.dky.dyc(), new deg(model.dky, aoqq));
		dictionary.Add(model.dnl.dyc(), new deg(model.dnl, aovp));
		dictionary.Add(model.dgt.dyc(), new deg(model.dgt, aoov));
		dictionary.Add(model.dmc.dyc(), new deg(model.dmc, aoml));
		dictionary.Add(model.djo.dyc(), new deg(model.djo, aomy));
		dictionary.Add(model.dff.dyc(), new deg(model.dff, aong));
		dictionary.Add(model.diw.dyc(), new deg(model.diw, aoyt));
		dictionary.Add(model.dkm.dyc(), new deg(model.dkm, aont));
		dictionary.Add(model.dna.dyc(), new deg(model.dna, aoti));
		dictionary.Add(model.dfo.dyc(), new deg(model.dfo, aoud));
		dictionary.Add(model.dlz.dyc(), new deg(model.dlz, aowy));
		dictionary.Add(model.dln.dyc(), new deg(model.dln, aorr));
		dictionary.Add(model.dmf.dyc(), new deg(model.dmf, aowr));
		dictionary.Add(model.dlv.dyc(), new deg(model.dlv, aonn));
		dictionary.Add(model.dix.dyc(), new deg(model.dix, aosx));
		dictionary.Add(model.dkk.dyc(), new deg(model.dkk, aooa));
		dictionary.Add(model.dgx.dyc(), new deg(model.dgx, aowp));
		dictionary.Add(model.dlg.dyc(), new deg(model.dlg, aovu));
		dictionary.Add(model.dgz.dyc(), new deg(model.dgz, aopd));
		dictionary.Add(model.die.dyc(), new deg(model.die, aoqx));
		dictionary.Add(model.djc.dyc(), new deg(model.djc, aozo));
		dictionary.Add(model.dho.dyc(), new deg(model.dho, aoun));
		dictionary.Add(model.dfh.dyc(), new deg(model.dfh, aomo));
		dictionary.Add(model.dhi.dyc(), new deg(model.dhi, aouh));
		dictionary.Add(model.dmt.dyc(), new deg(model.dmt, aoof));
		dictionary.Add(model.dgp.dyc(), new deg(model.dgp, aoxt));
		// Collision example: if model.diz.dyc() returned 7 and an earlier field had also returned
		// 7, Add would throw here. The method would end without a result, even though the 7 entry
		// already stored is valid.
		dictionary.Add(model.diz.dyc(), new deg(model.diz, aowf));
		dictionary.Add(model.dng.dyc(), new deg(model.dng, aoqv));
		dictionary.Add(model.dkh.dyc(), new deg(model.dkh, aosr));
		dictionary.Add(model.dfy.dyc(), new deg(model.dfy, aoms));
		dictionary.Add(model.djy.dyc(), new deg(model.djy, aopk));
		dictionary.Add(model.dhm.dyc(), new deg(model.dhm, aoqm));
		dictionary.Add(model.djt.dyc(), new deg(model.djt, aomg));
		dictionary.Add(model.dlc.dyc(), new deg(model.dlc, aouq));
		dictionary.Add(model.dfw.dyc(), new deg(model.dfw, aotf));
		dictionary.Add(model.djx.dyc(), new deg(model.djx, aoyz));
		dictionary.Add(model.dhy.dyc(), new deg(model.dhy, aoyi));
		dictionary.Add(model.dme.dyc(), new deg(model.dme, aoxj));
		dictionary.Add(model.din.dyc(), new deg(model.din, aoph));
		dictionary.Add(model.djr.dyc(), new deg(model.djr, aoxa));
		dictionary.Add(model.dne.dyc(), new deg(model.dne, aopy));
		dictionary.Add(model.dit.dyc(), new deg(model.dit, aoxh));
		dictionary.Add(model.dfz.dyc(), new deg(model.dfz, aoqt));
		dictionary.Add(model.dmo.dyc(), new deg(model.dmo, aotr));
		dictionary.Add(model.dmd.dyc(), new deg(model.dmd, aoyx));
		dictionary.Add(model.dka.dyc(), new deg(model.dka, aoxd));
		dictionary.Add(model.dgk.dyc(), new deg(model.dgk, aouf));
		dictionary.Add(model.dgq.dyc(), new deg(model.dgq, aovb));
		dictionary.Add(model.dkq.dyc(), new deg(model.dkq, aoxf));
		dictionary.Add(model.dmj.dyc(), new deg(model.dmj, aoxx));
		dictionary.Add(model.dih.dyc(), new deg(model.dih, aors));
		dictionary.Add(model.dnj.dyc(), new deg(model.dnj, aoqw));
		dictionary.Add(model.dil.dyc(), new deg(model.dil, aowq));
		dictionary.Add(model.dhp.dyc(), new deg(model.dhp, aoot));
		dictionary.Add(model.dhg.dyc(), new deg(model.dhg, aowo));
		dictionary.Add(model.dgi.dyc(), new deg(model.dgi, aozf));
		dictionary.Add(model.dhz.dyc(), new deg(model.dhz, aosi));
		dictionary.Add(model.dht.dyc(), new deg(model.dht, aoos));
		dictionary.Add(model.dke.dyc(), new deg(model.dke, aonb));
		dictionary.Add(model.dfe.dyc(), new deg(model.dfe, aonk));
		dictionary.Add(model.dkd.dyc(), new deg(model.dkd, aopr));
		dictionary.Add(model.diy.dyc(), new deg(model.diy, aoxz));
		dictionary.Add(model.dgn.dyc(), new deg(model.dgn, aoxq));
		dictionary.Add(model.dgl.dyc(), new deg(model.dgl, aovc));
		dictionary.Add(model.dik.dyc(), new deg(model.dik, aoto));
		dictionary.Add(model.dld.dyc(), new deg(model.dld, aoqj));
		dictionary.Add(model.dmy.dyc(), new deg(model.dmy, aorp));
		dictionary.Add(model.did.dyc(), new deg(model.did, aoly));
		dictionary.Add(model.dmu.dyc(), new deg(model.dmu, aoma));
		dictionary.Add(model.dkx.dyc(), new deg(model.dkx, aoqs));
		dictionary.Add(model.dgj.dyc(), new deg(model.dgj, aorm));
		dictionary.Add(model.dkg.dyc(), new deg(model.dkg, aosl));
		dictionary.Add(model.dlf.dyc(), new deg(model.dlf, aoui));
		dictionary.Add(model.dip.dyc(), new deg(model.dip, aoum));
		dictionary.Add(model.dmn.dyc(), new deg(model.dmn, aouu));
		dictionary.Add(model.dhr.dyc(), new deg(model.dhr, aoxo));
		// Running tally: 30 pairs from the first group plus 132 inline pairs up to and including
		// this one make 162 entries, if no key repeated. That is still below the capacity of 256.
		dictionary.Add(model.dmv.dyc(), new deg(model.dmv, aoql));
		dictionary.Add(model.djq.dyc(), new deg(model.djq, aotx));
		dictionary.Add(model.dle.dyc(), new deg(model.dle, aotc));
		dictionary.Add(model.dhh.dyc(), new deg(model.dhh, aooh));
		dictionary.Add(model.dkj.dyc(), new deg(model.dkj, aomj));
		dictionary.Add(model.dig.dyc(), new deg(model.dig, aonf));
		dictionary.Add(model.dio.dyc(), new deg(model.dio, aosh));
		dictionary.Add(model.dmm.dyc(), new deg(model.dmm, aouy));
		dictionary.Add(model.dhu.dyc(), new deg(model.dhu, aoyg));
		dictionary.Add(model.dmp.dyc(), new deg(model.dmp, aoth));
		dictionary.Add(model.dhc.dyc(), new deg(model.dhc, aozb));
		dictionary.Add(model.djv.dyc(), new deg(model.djv, aoyc));
		dictionary.Add(model.dfs.dyc(), new deg(model.dfs, aowv));
		dictionary.Add(model.dha.dyc(), new deg(model.dha, aouz));
		dictionary.Add(model.dmq.dyc(), new deg(model.dmq, aotv));
		dictionary.Add(model.dft.dyc(), new deg(model.dft, aore));
		dictionary.Add(model.dgg.dyc(), new deg(model.dgg, aowx));
		dictionary.Add(model.dfx.dyc(), new deg(model.dfx, aowi));
		dictionary.Add(model.dkb.dyc(), new deg(model.dkb, aorf));
		dictionary.Add(model.dfl.dyc(), new deg(model.dfl, aoqg));
		dictionary.Add(model.dic.dyc(), new deg(model.dic, aosw));
		dictionary.Add(model.dll.dyc(), new deg(model.dll, aopn));
		dictionary.Add(model.dge.dyc(), new deg(model.dge, aoyy));
		dictionary.Add(model.djm.dyc(), new deg(model.djm, aosm));
		dictionary.Add(model.dlu.dyc(), new deg(model.dlu, aooe));
		dictionary.Add(model.dmw.dyc(), new deg(model.dmw, aoqn));
		dictionary.Add(model.djj.dyc(), new deg(model.djj, aoww));
		dictionary.Add(model.dfv.dyc(), new deg(model.dfv, aoue));
		dictionary.Add(model.dhv.dyc(), new deg(model.dhv, aooq));
		dictionary.Add(model.dgu.dyc(), new deg(model.dgu, aovm));
		dictionary.Add(model.div.dyc(), new deg(model.div, aosn));
		dictionary.Add(model.dmr.dyc(), new deg(model.dmr, aotj));
		dictionary.Add(model.dmb.dyc(), new deg(model.dmb, aoty));
		dictionary.Add(model.djd.dyc(), new deg(model.djd, aoyq));
		dictionary.Add(model.dkz.dyc(), new deg(model.dkz, aotk));
		dictionary.Add(model.djs.dyc(), new deg(model.djs, aoug));
		dictionary.Add(model.dkc.dyc(), new deg(model.dkc, aotq));
		dictionary.Add(model.dgf.dyc(), new deg(model.dgf, aopq));
		dictionary.Add(model.dfq.dyc(), new deg(model.dfq, aoxu));
		dictionary.Add(model.dnb.dyc(), new deg(model.dnb, aoxw));
		dictionary.Add(model.dhx.dyc(), new deg(model.dhx, aozd));
		dictionary.Add(model.dku.dyc(), new deg(model.dku, aoqf));
		dictionary.Add(model.dgr.dyc(), new deg(model.dgr, aony));
		// This is the final pair. A build that reaches the next line without an exception holds
		// exactly 205 entries, one per distinct dyc value.
		dictionary.Add(model.djn.dyc(), new deg(model.djn, aotp));
		// The dictionary goes to the caller as built and is not cached here. Every call repeats
		// all 205 dyc calls and allocations, so callers that need the map often must hold on to it
		// themselves.
		return dictionary;
	}
}
