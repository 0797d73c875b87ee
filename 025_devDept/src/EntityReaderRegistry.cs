internal sealed partial class EntityReaderRegistry
{
    /// <summary>
    /// Builds a new table from an integer key to a dow for 205 members of types and returns it
    /// without keeping any reference. Every call therefore allocates and fills its own dictionary,
    /// and no state is shared between calls. Each key comes from calling dpm() on a member. The dow
    /// stored under that key receives the same member and a doz made from one handler method, so a
    /// lookup by key returns the member together with the handler paired with it here.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, dow> BuildReaders(gi types)
    {
        // An initial capacity of 256 covers the 205 entries added below (30 in the first run of
        // lines and 175 in the second). The table therefore does not grow while it is filled, and
        // at least 51 more registrations fit before the first resize and rehash.
        System.Collections.Generic.Dictionary<int, dow> readers = new System.Collections.Generic.Dictionary<int, dow>(256);
        // For the first 30 registrations the member is copied into the local type, which is typed
        // j, and the key is read from that copy. The same member is then read again from types for
        // the dow, so each entry's key and stored object come from two reads of one member.
        j type = types.ezk;
        // Dictionary.Add throws ArgumentException when the key is already present. If dpm()
        // returns the same integer for two members, the build stops at the later one instead of
        // replacing the earlier entry. Because the dictionary is only returned at the end, a
        // failed build leaves the caller with no table at all rather than a partial one, so every
        // dpm() result across all 205 members must be distinct.
        readers.Add(type.dpm(), new dow(types.ezk, new doz(awsv)));
        type = types.eto;
        // Handlers such as awle are named without an instance inside this static method, so they
        // resolve to static methods reachable from this class, and the doz built from them carries
        // no object state. Each handler's signature must be one that doz accepts, or the line does
        // not compile.
        readers.Add(type.dpm(), new dow(types.eto, new doz(awle)));
        type = types.eyu;
        readers.Add(type.dpm(), new dow(types.eyu, new doz(awuz)));
        type = types.ezm;
        readers.Add(type.dpm(), new dow(types.ezm, new doz(awou)));
        type = types.exa;
        readers.Add(type.dpm(), new dow(types.exa, new doz(awuk)));
        type = types.ewh;
        readers.Add(type.dpm(), new dow(types.ewh, new doz(awnl)));
        type = types.ewe;
        // The member and its handler are paired only by being written on the same line. The member
        // passed to dpm() and to dow must be the same one, and nothing in this method checks that
        // a handler suits the member it is paired with.
        readers.Add(type.dpm(), new dow(types.ewe, new doz(awmy)));
        type = types.fbc;
        readers.Add(type.dpm(), new dow(types.fbc, new doz(awus)));
        type = types.evq;
        readers.Add(type.dpm(), new dow(types.evq, new doz(awsp)));
        type = types.fac;
        readers.Add(type.dpm(), new dow(types.fac, new doz(awpe)));
        type = types.euo;
        // For example, this entry is stored under the integer returned by types.euo.dpm(). A
        // lookup with that integer returns the dow holding types.euo and awma, while an integer
        // that no member produced has no entry in the table.
        readers.Add(type.dpm(), new dow(types.euo, new doz(awma)));
        type = types.eup;
        readers.Add(type.dpm(), new dow(types.eup, new doz(awil)));
        type = types.fag;
        readers.Add(type.dpm(), new dow(types.fag, new doz(awvn)));
        type = types.exr;
        readers.Add(type.dpm(), new dow(types.exr, new doz(awrc)));
        type = types.eyl;
        readers.Add(type.dpm(), new dow(types.eyl, new doz(awrh)));
        type = types.exy;
        readers.Add(type.dpm(), new dow(types.exy, new doz(awtx)));
        type = types.exs;
        readers.Add(type.dpm(), new dow(types.exs, new doz(awop)));
        type = types.evn;
        readers.Add(type.dpm(), new dow(types.evn, new doz(awrj)));
        type = types.ezj;
        readers.Add(type.dpm(), new dow(types.ezj, new doz(awpl)));
        type = types.far;
        // The order of these lines gives no lookup priority, because keys are unique and
        // Dictionary makes no promise to enumerate in insertion order. Lines can be regrouped or
        // sorted without changing what any lookup returns.
        readers.Add(type.dpm(), new dow(types.far, new doz(awjv)));
        type = types.fav;
        readers.Add(type.dpm(), new dow(types.fav, new doz(awmi)));
        type = types.eus;
        readers.Add(type.dpm(), new dow(types.eus, new doz(awju)));
        type = types.evb;
        readers.Add(type.dpm(), new dow(types.evb, new doz(awme)));
        type = types.eya;
        readers.Add(type.dpm(), new dow(types.eya, new doz(awra)));
        type = types.ewb;
        readers.Add(type.dpm(), new dow(types.ewb, new doz(awjz)));
        type = types.ety;
        readers.Add(type.dpm(), new dow(types.ety, new doz(awkc)));
        type = types.eyt;
        readers.Add(type.dpm(), new dow(types.eyt, new doz(awtw)));
        type = types.euk;
        readers.Add(type.dpm(), new dow(types.euk, new doz(awpm)));
        type = types.etj;
        readers.Add(type.dpm(), new dow(types.etj, new doz(awiz)));
        type = types.eyv;
        // This is the last registration through the local type. From the next line on, the member
        // is read inline for both dpm() and dow, which performs the same two reads as the pattern
        // above, so the two forms behave alike.
        readers.Add(type.dpm(), new dow(types.eyv, new doz(awow)));
        // The remaining 175 registrations, the 31st to the 205th, use the inline form. Within this
        // method, adding a reader takes one more line of this shape, since the capacity already
        // leaves room.
        readers.Add(types.exi.dpm(), new dow(types.exi, new doz(awnh)));
        readers.Add(types.exj.dpm(), new dow(types.exj, new doz(awjf)));
        readers.Add(types.exo.dpm(), new dow(types.exo, new doz(awnr)));
        readers.Add(types.eyz.dpm(), new dow(types.eyz, new doz(awin)));
        readers.Add(types.fab.dpm(), new dow(types.fab, new doz(awkn)));
        readers.Add(types.fak.dpm(), new dow(types.fak, new doz(awsc)));
        readers.Add(types.ewx.dpm(), new dow(types.ewx, new doz(awsr)));
        readers.Add(types.exb.dpm(), new dow(types.exb, new doz(awrt)));
        readers.Add(types.faw.dpm(), new dow(types.faw, new doz(awks)));
        readers.Add(types.evw.dpm(), new dow(types.evw, new doz(awun)));
        readers.Add(types.ezv.dpm(), new dow(types.ezv, new doz(awum)));
        readers.Add(types.ewg.dpm(), new dow(types.ewg, new doz(awka)));
        readers.Add(types.ezo.dpm(), new dow(types.ezo, new doz(awkx)));
        readers.Add(types.fbl.dpm(), new dow(types.fbl, new doz(awjs)));
        readers.Add(types.fbh.dpm(), new dow(types.fbh, new doz(awjq)));
        readers.Add(types.ezs.dpm(), new dow(types.ezs, new doz(awja)));
        readers.Add(types.ext.dpm(), new dow(types.ext, new doz(awmc)));
        readers.Add(types.faj.dpm(), new dow(types.faj, new doz(awvo)));
        readers.Add(types.ewi.dpm(), new dow(types.ewi, new doz(awrm)));
        readers.Add(types.ezi.dpm(), new dow(types.ezi, new doz(awqq)));
        readers.Add(types.ete.dpm(), new dow(types.ete, new doz(awug)));
        readers.Add(types.evy.dpm(), new dow(types.evy, new doz(awvt)));
        readers.Add(types.fal.dpm(), new dow(types.fal, new doz(awse)));
        readers.Add(types.etl.dpm(), new dow(types.etl, new doz(awut)));
        readers.Add(types.eyo.dpm(), new dow(types.eyo, new doz(awuh)));
        readers.Add(types.eum.dpm(), new dow(types.eum, new doz(awkz)));
        readers.Add(types.evo.dpm(), new dow(types.evo, new doz(awix)));
        readers.Add(types.ewy.dpm(), new dow(types.ewy, new doz(awlx)));
        readers.Add(types.euy.dpm(), new dow(types.euy, new doz(awpu)));
        readers.Add(types.eud.dpm(), new dow(types.eud, new doz(awsy)));
        readers.Add(types.ezn.dpm(), new dow(types.ezn, new doz(awns)));
        readers.Add(types.eyq.dpm(), new dow(types.eyq, new doz(awua)));
        readers.Add(types.fao.dpm(), new dow(types.fao, new doz(awlf)));
        readers.Add(types.ezq.dpm(), new dow(types.ezq, new doz(awlq)));
        readers.Add(types.eyx.dpm(), new dow(types.eyx, new doz(awkg)));
        readers.Add(types.evp.dpm(), new dow(types.evp, new doz(awqx)));
        readers.Add(types.ezp.dpm(), new dow(types.ezp, new doz(awrl)));
        readers.Add(types.ews.dpm(), new dow(types.ews, new doz(awkw)));
        readers.Add(types.euv.dpm(), new dow(types.euv, new doz(awjm)));
        readers.Add(types.fas.dpm(), new dow(types.fas, new doz(awre)));
        readers.Add(types.eze.dpm(), new dow(types.eze, new doz(awrz)));
        readers.Add(types.etu.dpm(), new dow(types.etu, new doz(awpz)));
        readers.Add(types.eym.dpm(), new dow(types.eym, new doz(awte)));
        readers.Add(types.ezx.dpm(), new dow(types.ezx, new doz(awst)));
        readers.Add(types.exm.dpm(), new dow(types.exm, new doz(awqw)));
        readers.Add(types.fah.dpm(), new dow(types.fah, new doz(awje)));
        readers.Add(types.ewo.dpm(), new dow(types.ewo, new doz(awnw)));
        readers.Add(types.ezy.dpm(), new dow(types.ezy, new doz(awpt)));
        readers.Add(types.eur.dpm(), new dow(types.eur, new doz(awwa)));
        readers.Add(types.faz.dpm(), new dow(types.faz, new doz(awmo)));
        readers.Add(types.euq.dpm(), new dow(types.euq, new doz(awmw)));
        readers.Add(types.eug.dpm(), new dow(types.eug, new doz(awiq)));
        readers.Add(types.exu.dpm(), new dow(types.exu, new doz(awqj)));
        readers.Add(types.ewn.dpm(), new dow(types.ewn, new doz(awml)));
        readers.Add(types.ewm.dpm(), new dow(types.ewm, new doz(awrf)));
        readers.Add(types.exh.dpm(), new dow(types.exh, new doz(awji)));
        readers.Add(types.fay.dpm(), new dow(types.fay, new doz(awjt)));
        readers.Add(types.evx.dpm(), new dow(types.evx, new doz(awpf)));
        readers.Add(types.evl.dpm(), new dow(types.evl, new doz(awqh)));
        readers.Add(types.eww.dpm(), new dow(types.eww, new doz(awsz)));
        readers.Add(types.ezz.dpm(), new dow(types.ezz, new doz(awrd)));
        readers.Add(types.faa.dpm(), new dow(types.faa, new doz(awpv)));
        readers.Add(types.ewq.dpm(), new dow(types.ewq, new doz(awuf)));
        readers.Add(types.eyk.dpm(), new dow(types.eyk, new doz(awjn)));
        readers.Add(types.eyj.dpm(), new dow(types.eyj, new doz(awmj)));
        readers.Add(types.eyc.dpm(), new dow(types.eyc, new doz(awuc)));
        readers.Add(types.eyg.dpm(), new dow(types.eyg, new doz(awrr)));
        readers.Add(types.eul.dpm(), new dow(types.eul, new doz(awjr)));
        readers.Add(types.eue.dpm(), new dow(types.eue, new doz(awkp)));
        readers.Add(types.fbb.dpm(), new dow(types.fbb, new doz(awmu)));
        readers.Add(types.ezl.dpm(), new dow(types.ezl, new doz(awsb)));
        readers.Add(types.fax.dpm(), new dow(types.fax, new doz(awqc)));
        readers.Add(types.evh.dpm(), new dow(types.evh, new doz(awla)));
        readers.Add(types.eyp.dpm(), new dow(types.eyp, new doz(awox)));
        readers.Add(types.evu.dpm(), new dow(types.evu, new doz(awoc)));
        readers.Add(types.euw.dpm(), new dow(types.euw, new doz(awrb)));
        readers.Add(types.exq.dpm(), new dow(types.exq, new doz(awny)));
        readers.Add(types.exl.dpm(), new dow(types.exl, new doz(awqr)));
        readers.Add(types.ewc.dpm(), new dow(types.ewc, new doz(awnu)));
        readers.Add(types.ewf.dpm(), new dow(types.ewf, new doz(awry)));
        readers.Add(types.fan.dpm(), new dow(types.fan, new doz(awts)));
        readers.Add(types.ezb.dpm(), new dow(types.ezb, new doz(awrx)));
        readers.Add(types.ezg.dpm(), new dow(types.ezg, new doz(awna)));
        // Removing a line drops its key from the table. With Dictionary, a later TryGetValue for
        // that integer then returns false and the indexer throws KeyNotFoundException; no other
        // entry is used in its place.
        readers.Add(types.eub.dpm(), new dow(types.eub, new doz(awky)));
        readers.Add(types.ewu.dpm(), new dow(types.ewu, new doz(awmk)));
        readers.Add(types.eyn.dpm(), new dow(types.eyn, new doz(awui)));
        readers.Add(types.ewj.dpm(), new dow(types.ewj, new doz(awms)));
        readers.Add(types.exk.dpm(), new dow(types.exk, new doz(awvu)));
        readers.Add(types.ezc.dpm(), new dow(types.ezc, new doz(awqn)));
        readers.Add(types.exx.dpm(), new dow(types.exx, new doz(awlc)));
        readers.Add(types.exv.dpm(), new dow(types.exv, new doz(awjl)));
        readers.Add(types.exf.dpm(), new dow(types.exf, new doz(awoq)));
        readers.Add(types.fad.dpm(), new dow(types.fad, new doz(awvz)));
        readers.Add(types.ewp.dpm(), new dow(types.ewp, new doz(awlk)));
        readers.Add(types.etn.dpm(), new dow(types.etn, new doz(awkl)));
        readers.Add(types.evm.dpm(), new dow(types.evm, new doz(awnk)));
        readers.Add(types.ett.dpm(), new dow(types.ett, new doz(awii)));
        readers.Add(types.fau.dpm(), new dow(types.fau, new doz(awrq)));
        readers.Add(types.eth.dpm(), new dow(types.eth, new doz(awki)));
        readers.Add(types.ewr.dpm(), new dow(types.ewr, new doz(awsd)));
        readers.Add(types.eyd.dpm(), new dow(types.eyd, new doz(awrg)));
        readers.Add(types.ezt.dpm(), new dow(types.ezt, new doz(awkb)));
        readers.Add(types.etm.dpm(), new dow(types.etm, new doz(awpp)));
        readers.Add(types.fai.dpm(), new dow(types.fai, new doz(awjy)));
        readers.Add(types.fbe.dpm(), new dow(types.fbe, new doz(awuy)));
        readers.Add(types.eyf.dpm(), new dow(types.eyf, new doz(awmq)));
        readers.Add(types.etq.dpm(), new dow(types.etq, new doz(awvy)));
        readers.Add(types.ewk.dpm(), new dow(types.ewk, new doz(awul)));
        readers.Add(types.evt.dpm(), new dow(types.evt, new doz(awlv)));
        readers.Add(types.faf.dpm(), new dow(types.faf, new doz(awvv)));
        readers.Add(types.eyh.dpm(), new dow(types.eyh, new doz(awpq)));
        readers.Add(types.eyw.dpm(), new dow(types.eyw, new doz(awur)));
        readers.Add(types.fbg.dpm(), new dow(types.fbg, new doz(awkt)));
        // Only keys must be unique. The same handler could be wrapped under two different keys
        // without any error from Add, because values are never compared.
        readers.Add(types.ewa.dpm(), new dow(types.ewa, new doz(awkh)));
        readers.Add(types.eua.dpm(), new dow(types.eua, new doz(awnd)));
        readers.Add(types.ezu.dpm(), new dow(types.ezu, new doz(awkj)));
        readers.Add(types.evj.dpm(), new dow(types.evj, new doz(awvd)));
        readers.Add(types.fap.dpm(), new dow(types.fap, new doz(awlu)));
        readers.Add(types.evf.dpm(), new dow(types.evf, new doz(awov)));
        readers.Add(types.eys.dpm(), new dow(types.eys, new doz(awof)));
        readers.Add(types.exd.dpm(), new dow(types.exd, new doz(awub)));
        readers.Add(types.eun.dpm(), new dow(types.eun, new doz(awqy)));
        readers.Add(types.fbd.dpm(), new dow(types.fbd, new doz(awjc)));
        readers.Add(types.evz.dpm(), new dow(types.evz, new doz(awtz)));
        readers.Add(types.fba.dpm(), new dow(types.fba, new doz(awln)));
        readers.Add(types.evv.dpm(), new dow(types.evv, new doz(awok)));
        readers.Add(types.euz.dpm(), new dow(types.euz, new doz(awqk)));
        readers.Add(types.evr.dpm(), new dow(types.evr, new doz(awsi)));
        readers.Add(types.exz.dpm(), new dow(types.exz, new doz(awjw)));
        readers.Add(types.etz.dpm(), new dow(types.etz, new doz(awod)));
        readers.Add(types.fbj.dpm(), new dow(types.fbj, new doz(awlp)));
        readers.Add(types.eui.dpm(), new dow(types.eui, new doz(awvh)));
        readers.Add(types.evk.dpm(), new dow(types.evk, new doz(awls)));
        readers.Add(types.evc.dpm(), new dow(types.evc, new doz(awqd)));
        readers.Add(types.etk.dpm(), new dow(types.etk, new doz(awnf)));
        readers.Add(types.eti.dpm(), new dow(types.eti, new doz(awru)));
        readers.Add(types.etd.dpm(), new dow(types.etd, new doz(awmt)));
        readers.Add(types.evs.dpm(), new dow(types.evs, new doz(awnb)));
        readers.Add(types.ezr.dpm(), new dow(types.ezr, new doz(awpo)));
        readers.Add(types.ezd.dpm(), new dow(types.ezd, new doz(awoj)));
        readers.Add(types.etr.dpm(), new dow(types.etr, new doz(awsm)));
        readers.Add(types.euh.dpm(), new dow(types.euh, new doz(awtb)));
        readers.Add(types.eyr.dpm(), new dow(types.eyr, new doz(awqf)));
        // Every member read here comes from the single types argument. The table therefore
        // reflects the objects that instance holds at the moment of the call, and calling again
        // with another gi builds keys and entries from that instance's members instead.
        readers.Add(types.etf.dpm(), new dow(types.etf, new doz(awku)));
        readers.Add(types.fbi.dpm(), new dow(types.fbi, new doz(awmp)));
        readers.Add(types.eut.dpm(), new dow(types.eut, new doz(awkq)));
        readers.Add(types.exp.dpm(), new dow(types.exp, new doz(awob)));
        readers.Add(types.eyi.dpm(), new dow(types.eyi, new doz(awmf)));
        readers.Add(types.exe.dpm(), new dow(types.exe, new doz(awtr)));
        readers.Add(types.ezh.dpm(), new dow(types.ezh, new doz(awis)));
        readers.Add(types.etp.dpm(), new dow(types.etp, new doz(awlt)));
        readers.Add(types.exg.dpm(), new dow(types.exg, new doz(awkk)));
        readers.Add(types.etw.dpm(), new dow(types.etw, new doz(awta)));
        readers.Add(types.euc.dpm(), new dow(types.euc, new doz(awjg)));
        readers.Add(types.evd.dpm(), new dow(types.evd, new doz(awno)));
        readers.Add(types.etg.dpm(), new dow(types.etg, new doz(awvr)));
        readers.Add(types.eva.dpm(), new dow(types.eva, new doz(awon)));
        readers.Add(types.evi.dpm(), new dow(types.evi, new doz(awiu)));
        readers.Add(types.eza.dpm(), new dow(types.eza, new doz(awql)));
        readers.Add(types.fam.dpm(), new dow(types.fam, new doz(awke)));
        readers.Add(types.eyy.dpm(), new dow(types.eyy, new doz(awqe)));
        readers.Add(types.exw.dpm(), new dow(types.exw, new doz(awoo)));
        readers.Add(types.fbf.dpm(), new dow(types.fbf, new doz(awng)));
        readers.Add(types.exn.dpm(), new dow(types.exn, new doz(awvj)));
        readers.Add(types.fbk.dpm(), new dow(types.fbk, new doz(awlw)));
        readers.Add(types.eyb.dpm(), new dow(types.eyb, new doz(awoz)));
        readers.Add(types.ets.dpm(), new dow(types.ets, new doz(awlz)));
        readers.Add(types.ezw.dpm(), new dow(types.ezw, new doz(awtk)));
        readers.Add(types.ewv.dpm(), new dow(types.ewv, new doz(awit)));
        readers.Add(types.etx.dpm(), new dow(types.etx, new doz(awtn)));
        readers.Add(types.ewd.dpm(), new dow(types.ewd, new doz(awpg)));
        readers.Add(types.ewz.dpm(), new dow(types.ewz, new doz(awol)));
        readers.Add(types.etv.dpm(), new dow(types.etv, new doz(awrp)));
        readers.Add(types.euf.dpm(), new dow(types.euf, new doz(awsq)));
        // This is the last of the 205 registrations (30 plus 175), so the count stays below the
        // 256 capacity requested at construction.
        readers.Add(types.euj.dpm(), new dow(types.euj, new doz(awsj)));
        // The caller receives the only reference to this dictionary. It may add, remove or replace
        // entries without affecting later calls, which each build their own table from scratch.
        return readers;
    }
}
