internal sealed partial class EntityHandlerTable
{
    /// <summary>
    /// Builds a lookup from an integer key to a dnz entry. The key is whatever each type object's
    /// eer() returns, and the entry pairs that type with its handler. A new map is created on every
    /// call and handed to the caller, and nothing is cached here. If types is null, the first
    /// registration throws NullReferenceException when it reads a member.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, dnz> CreateHandlerMap(gg types)
    {
        // Initial capacity 256 covers the 205 registrations below, so the dictionary does not need
        // to grow while it is being filled. Adding rows beyond 256 would still work, but would
        // trigger a resize partway through.
        var map = new System.Collections.Generic.Dictionary<int, dnz>(256);

        // Local function that captures map, so each call adds to the dictionary being built in
        // this invocation. The handler is passed as the delegate type dmy, with a method-group
        // conversion at each call site below.
        void Register(dm type, dmy handler)
        {
            // Add is used rather than the indexer. If two types return the same eer() value, the
            // second Add throws ArgumentException and the whole build fails, instead of silently
            // replacing the earlier handler. A null type throws NullReferenceException here when
            // eer() is called.
            map.Add(type.eer(), new dnz(type, handler));
        }

        // Each row pairs one member of types with one handler. Lookups by key do not depend on row
        // order. Order only decides which of two colliding rows is the one whose Add throws.
        Register(types.ews, awgp);
        Register(types.evy, awgv);
        Register(types.exf, awnz);
        Register(types.eui, awqh);
        Register(types.eyw, awod);
        Register(types.esw, awlc);
        Register(types.ezb, awgb);
        Register(types.eup, awnt);
        Register(types.ezj, awez);
        Register(types.fat, awqm);
        Register(types.eyc, awkj);
        Register(types.eya, awnl);
        Register(types.eux, awdx);
        Register(types.euq, awli);
        Register(types.evu, awgs);
        Register(types.euh, awko);
        Register(types.esy, awhc);
        Register(types.evc, awnr);
        Register(types.eym, awoi);
        Register(types.ezu, awec);
        Register(types.ewr, awdr);
        Register(types.eve, awph);
        Register(types.eua, awjj);
        Register(types.eun, awpv);
        Register(types.eue, awgo);
        Register(types.evm, awhs);
        Register(types.ewl, awep);
        Register(types.ett, awpl);
        Register(types.evv, awns);
        Register(types.exz, awet);
        Register(types.ezt, awen);
        Register(types.euv, awop);
        Register(types.evi, awds);
        Register(types.eyn, awpr);
        Register(types.ess, awes);
        Register(types.faj, awdn);
        Register(types.evn, awqf);
        Register(types.exy, awnq);
        Register(types.fap, awjo);
        Register(types.exw, awnb);
        Register(types.ewf, awki);
        Register(types.eyv, awok);
        Register(types.fal, awmz);
        Register(types.eze, awmt);
        Register(types.fay, awlp);
        Register(types.ewc, awnj);
        Register(types.ezx, aweu);
        Register(types.faw, awiw);
        Register(types.ewt, awfk);
        Register(types.ezd, awge);
        Register(types.ezf, awpb);
        Register(types.ezk, awob);
        Register(types.exq, awpq);
        Register(types.euz, awel);
        Register(types.evr, awnw);
        Register(types.eww, awfw);
        Register(types.ewv, awlb);
        Register(types.esz, awfb);
        Register(types.ezw, awlq);
        Register(types.ezc, awja);
        Register(types.eyu, awpi);
        Register(types.etg, awfe);
        Register(types.exa, awhe);
        Register(types.eyd, awpx);
        Register(types.ext, awpc);
        Register(types.ewd, awgm);
        Register(types.ezm, awkp);
        Register(types.etn, awqc);
        Register(types.exk, awnd);
        Register(types.etp, awoj);
        Register(types.ewq, awfn);
        Register(types.eyh, awgf);
        Register(types.etd, awmv);
        Register(types.etm, awmx);
        Register(types.eyy, awkf);
        Register(types.esu, awrg);
        Register(types.eyi, aweq);
        Register(types.etb, awhf);
        Register(types.ety, awmq);
        Register(types.eto, awna);
        Register(types.ezs, awjn);
        Register(types.euk, awmm);
        Register(types.euw, awjw);
        Register(types.eur, awqb);
        Register(types.eyt, awhl);
        Register(types.eyk, awig);
        Register(types.fax, awnf);
        Register(types.euf, awgl);
        Register(types.ezo, aweb);
        Register(types.ewz, aweo);
        Register(types.esr, awew);
        Register(types.ewh, awqj);
        Register(types.exx, awfj);
        Register(types.fam, awky);
        Register(types.eta, awlt);
        Register(types.ezl, awoo);
        Register(types.eyz, awjh);
        Register(types.ezr, awoh);
        Register(types.ezh, awfd);
        Register(types.ewi, awkn);
        Register(types.exv, awfq);
        Register(types.euj, awof);
        // A new type takes one more Register line anywhere in this sequence. Its eer() key must
        // differ from every key already registered, or construction fails as described at the Add
        // call.
        Register(types.eys, awnk);
        Register(types.eul, awgt);
        Register(types.evq, awin);
        Register(types.ewn, awre);
        Register(types.eva, awmd);
        Register(types.est, awee);
        Register(types.euu, awlx);
        Register(types.faf, awfv);
        Register(types.eub, awpj);
        Register(types.ewk, awnv);
        Register(types.fas, awil);
        Register(types.exs, awkh);
        Register(types.etk, awei);
        Register(types.exj, awha);
        Register(types.euy, awic);
        Register(types.exe, awdw);
        Register(types.eyo, awmg);
        Register(types.eti, awkv);
        Register(types.exi, awqp);
        Register(types.evk, awpy);
        Register(types.ezq, awoz);
        Register(types.evz, awgx);
        Register(types.exc, awoq);
        Register(types.faq, awho);
        Register(types.ewe, awox);
        Register(types.etl, awij);
        Register(types.faa, awlh);
        Register(types.ezp, awqn);
        Register(types.exl, awot);
        Register(types.etw, awlv);
        Register(types.euc, awmr);
        Register(types.eyb, awov);
        Register(types.ezv, awpn);
        Register(types.evt, awji);
        Register(types.fav, awim);
        Register(types.evx, awog);
        Register(types.evb, awgj);
        Register(types.eus, awoe);
        Register(types.etu, awqv);
        Register(types.evl, awjy);
        Register(types.evf, awgi);
        Register(types.exp, awer);
        Register(types.esq, awfa);
        Register(types.exo, awhh);
        Register(types.ewj, awpp);
        Register(types.etz, awpg);
        Register(types.etx, awms);
        Register(types.evw, awle);
        Register(types.eyp, awhz);
        Register(types.fak, awjf);
        Register(types.evp, awdo);
        Register(types.fag, awdq);
        Register(types.eyj, awii);
        Register(types.etv, awjc);
        Register(types.exr, awkb);
        Register(types.eyr, awly);
        Register(types.ewb, awmc);
        Register(types.ezz, awmk);
        Register(types.evd, awpe);
        Register(types.fah, awib);
        Register(types.exb, awln);
        Register(types.eyq, awks);
        Register(types.eut, awfx);
        Register(types.exu, awdz);
        Register(types.evs, awev);
        Register(types.ewa, awjx);
        Register(types.ezy, awmo);
        Register(types.evg, awpw);
        Register(types.fab, awkx);
        Register(types.euo, awqr);
        Register(types.exg, awps);
        Register(types.ete, awol);
        Register(types.eum, awmp);
        Register(types.fac, awll);
        Register(types.etf, awiu);
        Register(types.ets, awon);
        Register(types.etj, awny);
        Register(types.exm, awiv);
        Register(types.esx, awhw);
        Register(types.evo, awkm);
        Register(types.eyx, awhd);
        Register(types.etq, awqo);
        Register(types.ewx, awkc);
        Register(types.ezg, awfu);
        Register(types.fai, awid);
        Register(types.ewu, awom);
        Register(types.eth, awlu);
        Register(types.evh, awgg);
        Register(types.eug, awnc);
        Register(types.ewg, awkd);
        Register(types.fad, awkz);
        Register(types.ezn, awlo);
        Register(types.ewo, awqg);
        Register(types.eyl, awla);
        Register(types.exd, awlw);
        Register(types.exn, awlg);
        Register(types.etr, awhg);
        Register(types.etc, awpk);
        Register(types.fan, awpm);
        Register(types.evj, awqt);
        Register(types.eyg, awhv);
        Register(types.eud, awfo);
        // Last registration. If no Add threw, the map now holds 205 entries, one per row, keyed by
        // distinct eer() values.
        Register(types.ewy, awlf);

        // The returned dictionary is an ordinary mutable Dictionary, so the caller may add or
        // remove entries afterwards. Concurrent lookups are fine only while no thread modifies it.
        return map;
    }
}
