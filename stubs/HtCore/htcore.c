/* Stands in for the native battle and formula core (libHtCore) that src/HtCore.cs imports. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* ---- a tiny XML reader: elements and attributes, text is skipped ---- */
typedef struct Node { char *name, **an, **av; int na; struct Node *kid, *last, *next; char *buf; } Node;

static void unescape(char *s)
{
	static const char *ent[] = { "&amp;", "&", "&lt;", "<", "&gt;", ">", "&quot;", "\"", "&apos;", "'" };
	char *w = s;
	for (; *s; ) {
		int i, n = 0;
		for (i = 0; i < 10 && *s == '&'; i += 2)
			if (!strncmp(s, ent[i], n = strlen(ent[i]))) break;
		if (*s == '&' && i < 10) { *w++ = ent[i + 1][0]; s += n; } else *w++ = *s++;
	}
	*w = 0;
}

static void freeNode(Node *n)
{
	while (n) { Node *nx = n->next; freeNode(n->kid); free(n->an); free(n->av); free(n->buf); free(n); n = nx; }
}

/* Returns the document element, or NULL for no input or broken XML. */
static Node *parse(const char *src)
{
	if (!src || !*src) return NULL;
	char *buf = strdup(src), *p = buf;
	Node *stack[256], *root = NULL;
	int depth = 0;
	while ((p = strchr(p, '<'))) {
		if (!strncmp(p, "<!--", 4)) { p = strstr(p, "-->"); if (!p) break; continue; }
		if (!strncmp(p, "<![CDATA[", 9)) { p = strstr(p, "]]>"); if (!p) break; continue; }
		if (p[1] == '?' || p[1] == '!') { p = strchr(p, '>'); if (!p) break; continue; }
		if (p[1] == '/') { if (depth > 0) depth--; p = strchr(p, '>'); if (!p) break; continue; }
		Node *n = calloc(1, sizeof(Node));
		n->name = ++p;
		p += strcspn(p, " \t\r\n/>");
		for (;;) {
			while (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n') *p++ = 0;
			if (!*p || *p == '/' || *p == '>') break;
			char *an = p, q;
			p += strcspn(p, " \t\r\n=");
			while (*p && *p != '=') *p++ = 0;
			if (!*p) break;
			*p++ = 0;
			while (*p && *p != '"' && *p != '\'') p++;
			if (!(q = *p)) break;
			char *av = ++p;
			if (!(p = strchr(p, q))) { p = av + strlen(av); break; }
			*p++ = 0;
			unescape(av);
			n->an = realloc(n->an, (n->na + 1) * sizeof(char *));
			n->av = realloc(n->av, (n->na + 1) * sizeof(char *));
			n->an[n->na] = an; n->av[n->na++] = av;
		}
		int selfClose = *p == '/';
		if (*p) *p++ = 0;
		if (depth == 0) { if (root) { freeNode(n); break; } root = n; }
		else { Node *up = stack[depth - 1]; if (up->last) up->last->next = n; else up->kid = n; up->last = n; }
		if (!selfClose && depth < 256) stack[depth++] = n;
	}
	if (root) root->buf = buf; else free(buf);
	return root;
}

static const char *attr(Node *n, const char *name)
{
	for (int i = 0; n && i < n->na; i++) if (!strcmp(n->an[i], name)) return n->av[i];
	return NULL;
}
static long long num(Node *n, const char *name, long long def) { const char *v = attr(n, name); return v && *v ? (long long)strtod(v, NULL) : def; }
static Node *child(Node *n, const char *name)
{
	for (Node *k = n ? n->kid : NULL; k; k = k->next) if (!strcmp(k->name, name)) return k;
	return NULL;
}
/* first element of that name at or below n, depth first */
static Node *find(Node *n, const char *name)
{
	if (!n || !strcmp(n->name, name)) return n;
	for (Node *k = n->kid, *f; k; k = k->next) if ((f = find(k, name))) return f;
	return NULL;
}

/* ---- output: built in a growing buffer, then copied into the caller's StringBuilder buffer ---- */
#define OUT_MAX (1024 * 1024)
static char *ob;
static size_t olen, ocap;

static void out(const char *fmt, ...)
{
	va_list a;
	for (;;) {
		va_start(a, fmt);
		int n = vsnprintf(ob ? ob + olen : NULL, ob ? ocap - olen : 0, fmt, a);
		va_end(a);
		if (ob && olen + n < ocap) { olen += n; return; }
		ocap = (ocap + n) * 2 + 256;
		ob = realloc(ob, ocap);
	}
}
static void flush(char *dst)
{
	if (!dst) { olen = 0; return; }
	if (olen >= OUT_MAX) olen = OUT_MAX - 1;
	memcpy(dst, ob ? ob : "", olen);
	dst[olen] = 0;
	olen = 0;
}

/* ---- hero stats from level, base stats (own attributes or a <hero> child) and items ---- */
typedef struct { long long level, hpMax, atk, def, spd; } Stat;

static Stat evalStat(Node *h)
{
	Node *b = child(h, "hero") ? child(h, "hero") : h;
	long long lv = num(h, "level", num(b, "level", 1)), cls = num(b, "class", 1);
	long long st[5] = { num(b, "str", 0), num(b, "spd", 0), num(b, "spr", 0), num(b, "int", 0), num(b, "vit", 0) };
	long long atk = 0, def = 0, hp = 0, spd = 0;
	static const char *slot[] = { "m", "sb1", "sb2", "sp1", "sp2" };
	Node *items = child(h, "items");
	for (Node *it = items ? items->kid : NULL; it; it = it->next)
		for (int i = 0; i < 5; i++) {
			char tn[16], vn[16];
			sprintf(tn, "%s_type", slot[i]); sprintf(vn, "%s_value", slot[i]);
			long long t = num(it, tn, 0), v = num(it, vn, 0);
			if (t >= 1 && t <= 3) atk += v;
			else if (t >= 4 && t <= 6) def += v;
			else if (t == 7) hp += v;
			else if (t >= 8 && t <= 12) st[t - 8] += v;
			else if (t == 17) spd += v;
		}
	Stat s = { lv, 100 + 20 * lv + 10 * st[4] + hp, 10 + 3 * lv + 2 * (cls == 3 || cls == 4 ? st[3] : st[0]) + atk, 5 + 2 * lv + st[4] + def, st[1] + spd };
	return s;
}

/* ---- the battle ---- */
#define MAX_HERO 64
typedef struct { int iid, side, team, hp, acted; Stat s; char code[24], heroId[24], x[8], y[8]; } Hero;
typedef struct { Hero h[MAX_HERO]; int n, cur[2], teams[2], order, turn, actor, winner, active; } Battle;
static Battle B;
static const char *sideName[] = { "left", "right" };

static int inPlay(Battle *b, Hero *h) { return h->team == b->cur[h->side] && h->hp > 0; }

static void checkWinner(Battle *b)
{
	int alive[2] = { 0, 0 };
	for (int i = 0; i < b->n; i++) if (inPlay(b, &b->h[i])) alive[b->h[i].side] = 1;
	if (!alive[0] || !alive[1]) b->winner = alive[0] ? 0 : 1;
}

static void copyStr(char *dst, const char *src, size_t n) { snprintf(dst, n, "%s", src ? src : ""); }

/* Reads init_stat/team/hero of a battle-init or node_battle_start document; the previous result
   keeps the winner's team (with its HP) and brings in the loser's next team. */
static int initBattle(Battle *b, const char *info, const char *prev)
{
	memset(b, 0, sizeof(*b));
	b->winner = -1; b->actor = -1;
	Node *doc = parse(info), *st = find(doc, "init_stat");
	for (Node *t = st ? st->kid : NULL; t; t = t->next) {
		if (strcmp(t->name, "team")) continue;
		int side = attr(t, "side") && !strcmp(attr(t, "side"), "right");
		for (Node *e = t->kid; e; e = e->next) {
			if (strcmp(e->name, "hero") || b->n >= MAX_HERO) continue;
			Hero *h = &b->h[b->n];
			h->iid = ++b->n; h->side = side; h->team = b->teams[side]; h->s = evalStat(e);
			h->hp = (int)num(e, "hp", h->s.hpMax);
			if (h->hp > h->s.hpMax) h->hp = (int)h->s.hpMax;
			copyStr(h->code, attr(e, "hero_code") ? attr(e, "hero_code") : attr(e, "code"), sizeof h->code);
			copyStr(h->heroId, attr(e, "hero_id"), sizeof h->heroId);
			copyStr(h->x, attr(e, "x"), sizeof h->x); copyStr(h->y, attr(e, "y"), sizeof h->y);
		}
		b->teams[side]++;
	}
	freeNode(doc);
	Node *res = parse(prev), *fin = find(res, "fin_stat");
	if (fin) {
		const char *w = attr(child(fin, "winner"), "team");
		b->order = (int)num(res, "battle_order", 0) + 1;
		for (Node *t = fin->kid; t; t = t->next) {
			if (strcmp(t->name, "team")) continue;
			int side = attr(t, "side") && !strcmp(attr(t, "side"), "right"), won = w && !strcmp(w, sideName[side]);
			b->cur[side] = (int)num(t, "idx", 0) + !won;
			for (Node *e = won ? t->kid : NULL; e; e = e->next) {
				int i = (int)num(e, "iid", 0) - 1;
				if (i >= 0 && i < b->n) b->h[i].hp = (int)num(e, "hp", 0);
			}
		}
	}
	freeNode(res);
	if (b->n == 0 || b->cur[0] >= b->teams[0] || b->cur[1] >= b->teams[1]) return -1;
	b->active = 1;
	checkWinner(b);
	return b->order;
}

static void writeInitStat(Battle *b)
{
	out("<init_stat>");
	for (int side = 0; side < 2; side++) {
		out("<team side=\"%s\">", sideName[side]);
		for (int i = 0; i < b->n; i++) {
			Hero *h = &b->h[i];
			if (h->side == side && h->team == b->cur[side])
				out("<hero iid=\"%d\" code=\"%s\" level=\"%lld\" hp=\"%d\" hp_max=\"%lld\" x=\"%s\" y=\"%s\"/>", h->iid, h->code, h->s.level, h->hp, h->s.hpMax, h->x, h->y);
		}
		out("</team>");
	}
	out("</init_stat>");
}

static void writeFinStat(Battle *b)
{
	/* a battle that did not end (given up) is not the left side's win */
	out("<fin_stat><winner team=\"%s\"/>", sideName[b->winner == 0 ? 0 : 1]);
	for (int side = 0; side < 2; side++) {
		out("<team side=\"%s\" idx=\"%d\">", sideName[side], b->cur[side]);
		for (int i = 0; i < b->n; i++)
			if (b->h[i].side == side && b->h[i].team == b->cur[side])
				out("<hero iid=\"%d\" hero_id=\"%s\" code=\"%s\" hp=\"%d\" hp_max=\"%lld\"/>", b->h[i].iid, b->h[i].heroId, b->h[i].code, b->h[i].hp, b->h[i].s.hpMax);
		out("</team>");
	}
	out("</fin_stat>");
}

/* The fastest living hero that has not acted this round (ties: lower iid); a new round starts when all have acted. */
static int pickActor(Battle *b)
{
	for (int round = 0; round < 2; round++) {
		int best = -1;
		for (int i = 0; i < b->n; i++)
			if (inPlay(b, &b->h[i]) && !b->h[i].acted && (best < 0 || b->h[i].s.spd > b->h[best].s.spd)) best = i;
		if (best >= 0) return best;
		for (int i = 0; i < b->n; i++) b->h[i].acted = 0;
	}
	return -1;
}

static int prepare(Battle *b)
{
	if (!b->active || b->winner >= 0) return -1;
	if (b->actor < 0) b->actor = pickActor(b);
	return b->turn;
}

/* Plays the prepared turn: the actor hits the selected enemy, or else the first living enemy. */
static int playTurn(Battle *b, const char *selection)
{
	if (prepare(b) < 0) return -1;
	Hero *a = &b->h[b->actor], *t = NULL;
	Node *sel = parse(selection);
	Node *selActor = find(sel, "actor");
	if (selActor && num(selActor, "iid", 0) == a->iid) {
		int i = (int)num(find(selActor, "target"), "iid", 0) - 1;
		if (i >= 0 && i < b->n && b->h[i].side != a->side && inPlay(b, &b->h[i])) t = &b->h[i];
	}
	freeNode(sel);
	for (int i = 0; !t && i < b->n; i++) if (b->h[i].side != a->side && inPlay(b, &b->h[i])) t = &b->h[i];
	long long dmg = a->s.atk - t->s.def;
	if (dmg < 1) dmg = 1;
	t->hp = t->hp > dmg ? t->hp - (int)dmg : 0;
	a->acted = 1;
	b->actor = -1;
	out("<turn count=\"%d\"><action iid=\"%d\" skill_code=\"0\"><target><hero iid=\"%d\" hp=\"%d\" damage=\"%lld\"/></target></action></turn>", b->turn, a->iid, t->iid, t->hp, dmg);
	checkWinner(b);
	return b->turn++;
}

int InitBattle(char *battleInfo, char *prevResult, char *db, int atkDir, int reportLog, char *outInit, char *outHeroInit)
{
	int order = initBattle(&B, battleInfo, prevResult);
	if (order >= 0) { out("<battle battle_order=\"%d\">", order); writeInitStat(&B); out("</battle>"); }
	flush(outInit);
	flush(outHeroInit);
	return order;
}

int PrepareTurn(int isManualBattle, char *outSelectionInfo)
{
	int turn = prepare(&B);
	if (turn >= 0) {
		Hero *a = &B.h[B.actor];
		out("<user_selection_info turn_count=\"%d\"><actor iid=\"%d\"><action skill_code=\"0\">", turn, a->iid);
		for (int i = 0; i < B.n; i++)
			if (B.h[i].side != a->side && inPlay(&B, &B.h[i]))
				out("<targets actor_x=\"%s\" actor_y=\"%s\"><target iid=\"%d\"/></targets>", a->x, a->y, B.h[i].iid);
		out("</action></actor></user_selection_info>");
	}
	flush(outSelectionInfo);
	return turn;
}

int ProcessTurn(char *selection, char *outTurnResult)
{
	out("<turn_result><turn_list>");
	int turn = playTurn(&B, selection);
	out("</turn_list></turn_result>");
	flush(outTurnResult);
	return turn;
}

void GetBattleResult(char *outResult)
{
	out("<battle battle_order=\"%d\">", B.order);
	writeFinStat(&B);
	out("</battle>");
	flush(outResult);
}

void ClearBattle(void) { memset(&B, 0, sizeof B); B.winner = -1; B.actor = -1; }

/* A whole battle in the recorded form the replay reads: init_stat, turn_list, fin_stat. */
void SimulateBattle(char *battleInfo, char *db, char *outResult)
{
	static Battle s;
	if (initBattle(&s, battleInfo, NULL) >= 0) {
		out("<battle battle_order=\"0\">");
		writeInitStat(&s);
		out("<turn_list>");
		while (playTurn(&s, NULL) >= 0) ;
		out("</turn_list>");
		writeFinStat(&s);
		out("</battle>");
	}
	flush(outResult);
}

int IsNextBattleAvailable(char *battleInfo, char *result)
{
	int teams[2] = { 0, 0 }, avail = 0;
	Node *doc = parse(battleInfo), *st = find(doc, "init_stat"), *res = parse(result), *fin = find(res, "fin_stat");
	for (Node *t = st ? st->kid : NULL; t; t = t->next)
		if (!strcmp(t->name, "team")) teams[attr(t, "side") && !strcmp(attr(t, "side"), "right")]++;
	const char *w = attr(child(fin, "winner"), "team");
	for (Node *t = fin && w ? fin->kid : NULL; t; t = t->next)
		if (!strcmp(t->name, "team") && attr(t, "side") && strcmp(attr(t, "side"), w)) {
			int side = !strcmp(attr(t, "side"), "right");
			avail = num(t, "idx", 0) + 1 < teams[side];
		}
	freeNode(doc);
	freeNode(res);
	return avail;
}

/* Final stats of each <hero> under the root (hero_id/id, level, class, str spd spr int vit, items/item). */
void EvalHeroFinalStat(char *heroList, char *outStats)
{
	Node *doc = parse(heroList);
	out("<hero_final_stat_list>");
	for (Node *h = doc ? doc->kid : NULL; h; h = h->next) {
		if (strcmp(h->name, "hero")) continue;
		Stat s = evalStat(h);
		const char *id = attr(h, "hero_id") ? attr(h, "hero_id") : attr(h, "id");
		out("<hero id=\"%s\" level=\"%lld\" hp_max=\"%lld\" atk=\"%lld\" def=\"%lld\" spd=\"%lld\"/>", id ? id : "", s.level, s.hpMax, s.atk, s.def, s.spd);
	}
	out("</hero_final_stat_list>");
	freeNode(doc);
	flush(outStats);
}

/* Seconds the heroes need to beat the monster: one minute per round of their summed damage. */
int CalcDispatchRequireTime(char *input)
{
	Node *doc = parse(input), *mon = find(doc, "monster"), *heroes = find(doc, "heroes");
	long long hp = num(mon, "hp", 1), dmg = 0;
	for (Node *h = heroes ? heroes->kid : NULL; h; h = h->next) {
		long long lv = num(h, "level", 1), cls = num(h, "class", 1), d;
		if (cls == 4) continue;
		if (cls == 3)
			d = 10 + 3 * lv + 2 * (num(h, "int", 0) + num(h, "int_item", 0) + num(h, "int_bonus", 0)) + num(h, "mag_atk_item", 0) - num(mon, "mag_def", 0);
		else
			d = 10 + 3 * lv + 2 * (num(h, "str", 0) + num(h, "str_item", 0) + num(h, "str_bonus", 0)) + num(h, "phy_atk_item", 0) - num(mon, "phy_def", 0);
		dmg += d < 1 ? 1 : d;
	}
	freeNode(doc);
	if (dmg == 0) return -1;
	long long rounds = (hp + dmg - 1) / dmg;
	return (int)(60 * (rounds < 1 ? 1 : rounds > 1440 ? 1440 : rounds));
}

void GetDebuffStateStrSet(char *outSet)
{
	out("stunned|bound|silent|bleeding|poison|shocked|betray|incurable|stone|freeze|weak|cerberus_brand|scared|doomed|mad|crazy|slow|shrink|discouraged|cursed|fascinated|poison_hp_max|blind|buff_disable");
	flush(outSet);
}

/* ---- formulas: plain rising curves ---- */
long long eval_hero_levelup_exp(int level) { return 50LL * level * (level + 1); }
long long eval_user_levelup_exp(int level) { return 200LL * level + 20LL * level * level; }
long long evalGradeUpExp(int grade) { return 1000LL * grade * grade; }
long long evalExp(int picGrade) { return 100LL * picGrade * picGrade; }
int Eval_exp_cherry_for_delete(int heroLevel) { return 50 * heroLevel; }
long long EvalItemPrice(int reqLv, int grade) { return 50LL * (reqLv + 1) * (grade + 1); }
/* success chance in percent: falls as the target level rises, never below 5 */
long long evalUpgradeProb(int level) { long long p = 105 - 5LL * level; return p > 100 ? 100 : p < 5 ? 5 : p; }
long long evalUpgradePrice(int level, int reqLevel, int grade) { return 100LL * level * (grade + 1) + 10LL * reqLevel * level; }
long long evalPriceSilverForPolish(int grade) { return 1000LL * (grade + 1) * (grade + 1); }
long long evalPriceScochStoneForPolish(int grade) { return 2LL * (grade + 1); }
int evalPolishPrice(int grade, long long *silver, long long *stone)
{
	*silver = evalPriceSilverForPolish(grade);
	*stone = evalPriceScochStoneForPolish(grade);
	return 1;
}

int GetVersion(char *outText)
{
	if (outText) strcpy(outText, "1");
	return 1;
}
