/*
 * Stand-in of Norsys' Netica C API, which can't be had here: a small working replacement of the
 * functions that BN_GIS's wrapper (BNeticaDll.cs, BNetDll.cs, BNodeDll.cs) calls, with the
 * signatures its DllImports declare. Built into libNetica.so by the dotnet build.
 *
 * No licence key is valid here, so it always runs as Netica does without one, in limited mode:
 * nets of more than 15 nodes are refused. Nets are read from and written to .dne text files;
 * beliefs are the exact posteriors, found by enumerating the joint distribution.
 * Strings returned to the wrapper are the engine's own, as Netica's are: the caller copies them and
 * frees none.
 */
#include <ctype.h>
#include <math.h>
#include <setjmp.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_ERR 5
#define LIMITED_MAX_NODES 15
#define UNDEF_STATE (-3)

typedef struct report_ns {
    int severity;
    char *mesg;
    struct report_ns *next;
} report_ns;

typedef struct environ_ns {
    report_ns *reports;
} environ_ns;

typedef struct stream_ns {
    environ_ns *env;
    char *filename;
} stream_ns;

typedef struct node_bn node_bn;

typedef struct words {
    int num;
    char **items;
} words;

typedef struct nodelist_bn {
    int num;
    node_bn **nodes;
} nodelist_bn;

typedef struct net_bn {
    environ_ns *env;
    char *name;
    nodelist_bn nodes;
    int autoupdate, compiled, beliefs_ok;
} net_bn;

struct node_bn {
    net_bn *net;
    char *name;
    int kind, discrete, num_states, num_levels, finding;
    char **states;          /* NULL where the states have no names */
    double *levels;
    words parent_names;     /* as read, resolved into parents once every node is known */
    words table_words;      /* probs or functable as read, made into the table likewise */
    int functable;
    nodelist_bn parents;
    float *probs;           /* one row per parent combination, -1 where not set; NULL: no table */
    float *beliefs;
    char *equation;
};

static char *copy(const char *s)
{
    char *c = malloc(strlen(s) + 1);
    strcpy(c, s);
    return c;
}

/* ---------------------------------------------------------------- errors */

static void report(environ_ns *env, int severity, const char *fmt, ...)
{
    char buf[512];
    va_list ap;
    report_ns *r = calloc(1, sizeof(report_ns)), **tail = &env->reports;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    r->severity = severity;
    r->mesg = copy(buf);
    while (*tail) tail = &(*tail)->next;
    *tail = r;
}

report_ns *GetError_ns(environ_ns *env, int severity, report_ns *after)
{
    report_ns *r = after ? after->next : env->reports;
    while (r && r->severity < severity) r = r->next;
    return r;
}

const char *ErrorMessage_ns(report_ns *error)
{
    return error->mesg;
}

void ClearErrors_ns(environ_ns *env, int severity)
{
    report_ns **r = &env->reports;
    while (*r) {
        if ((*r)->severity <= severity) {
            report_ns *gone = *r;
            *r = gone->next;
            free(gone->mesg);
            free(gone);
        } else
            r = &(*r)->next;
    }
}

/* ----------------------------------------------------------- environment */

environ_ns *NewNeticaEnviron_ns(const char *license, environ_ns *env, const char *locn)
{
    /* The licence is not checked: no key is valid here. */
    return calloc(1, sizeof(environ_ns));
}

int InitNetica2_bn(environ_ns *env, char *mesg)
{
    snprintf(mesg, 256, "Netica stand-in: no valid licence, running in limited mode (nets of up to %d nodes).",
             LIMITED_MAX_NODES);
    return 0;
}

int CloseNetica_bn(environ_ns *env, char *mesg)
{
    /* The environment is kept: the wrappers' finalizers may still use it at exit. */
    ClearErrors_ns(env, ERROR_ERR + 1);
    snprintf(mesg, 256, "Netica stand-in closed.");
    return 0;
}

stream_ns *NewFileStream_ns(const char *filename, environ_ns *env, int access)
{
    stream_ns *s = calloc(1, sizeof(stream_ns));
    s->env = env;
    s->filename = copy(filename);
    return s;
}

/* ------------------------------------------------------------ node lists */

node_bn *NthNode_bn(const nodelist_bn *nodes, int index)
{
    return (index >= 0 && index < nodes->num) ? nodes->nodes[index] : NULL;
}

int LengthNodeList_bn(const nodelist_bn *nodes)
{
    return nodes->num;
}

static void list_add(nodelist_bn *list, node_bn *node)
{
    list->nodes = realloc(list->nodes, (list->num + 1) * sizeof(node_bn *));
    list->nodes[list->num++] = node;
}

/* ----------------------------------------------------------------- nodes */

static int table_rows(const node_bn *node)
{
    int rows = 1, i;
    for (i = 0; i < node->parents.num; i++) rows *= node->parents.nodes[i]->num_states;
    return rows;
}

static void changed(node_bn *node)
{
    node->net->beliefs_ok = 0;
}

const char *GetNodeName_bn(const node_bn *node)
{
    return node->name;
}

int GetNodeNumberStates_bn(const node_bn *node)
{
    return node->num_states;
}

int GetStateNamed_bn(const char *name, const node_bn *node)
{
    int i;
    for (i = 0; node->states && i < node->num_states; i++)
        if (strcmp(node->states[i], name) == 0) return i;
    return UNDEF_STATE;
}

const char *GetNodeStateName_bn(const node_bn *node, int state)
{
    if (state < 0 || state >= node->num_states) {
        report(node->net->env, ERROR_ERR, "GetNodeStateName_bn: state %d out of range for node %s", state, node->name);
        return "";
    }
    return node->states ? node->states[state] : "";
}

int GetNodeType_bn(const node_bn *node)
{
    return node->discrete ? 2 : 1;
}

int GetNodeKind_bn(const node_bn *node)
{
    return node->kind;
}

const nodelist_bn *GetNodeParents_bn(const node_bn *node)
{
    return &node->parents;
}

int HasNodeTable_bn(const node_bn *node, char *complete)
{
    int i, n = table_rows(node) * node->num_states;
    if (complete) {
        complete[0] = node->probs != NULL;
        for (i = 0; node->probs && i < n; i++)
            if (node->probs[i] < 0) complete[0] = 0;
    }
    return node->probs != NULL;
}

int IsNodeDeterministic_bn(const node_bn *node)
{
    int i, n = table_rows(node) * node->num_states;
    if (!node->probs) return 0;
    for (i = 0; i < n; i++)
        if (node->probs[i] != 0 && node->probs[i] != 1) return 0;
    return 1;
}

/* The row of the table for the given parent states, the last parent varying fastest; -1 if the
   states don't fit the node. */
static int table_row(node_bn *node, const int *parent_states, const char *caller)
{
    int row = 0, i;
    if (!parent_states && node->parents.num > 0) {
        report(node->net->env, ERROR_ERR, "%s: node %s has parents, so parent_states may not be NULL", caller, node->name);
        return -1;
    }
    for (i = 0; i < node->parents.num; i++) {
        if (parent_states[i] < 0 || parent_states[i] >= node->parents.nodes[i]->num_states) {
            report(node->net->env, ERROR_ERR, "%s: parent state %d out of range for node %s", caller, parent_states[i], node->name);
            return -1;
        }
        row = row * node->parents.nodes[i]->num_states + parent_states[i];
    }
    return row;
}

static void make_table(node_bn *node)
{
    int i, n = table_rows(node) * node->num_states;
    if (node->probs) return;
    node->probs = malloc(n * sizeof(float));
    for (i = 0; i < n; i++) node->probs[i] = -1;
}

void SetNodeProbs_bn(node_bn *node, const int *parent_states, const float *probs)
{
    int row = table_row(node, parent_states, "SetNodeProbs_bn");
    if (row < 0) return;
    make_table(node);
    memcpy(node->probs + row * node->num_states, probs, node->num_states * sizeof(float));
    changed(node);
}

const float *GetNodeProbs_bn(node_bn *node, const int *parent_states)
{
    int row = table_row(node, parent_states, "GetNodeProbs_bn");
    if (row < 0) return NULL;
    if (!node->probs) {
        report(node->net->env, ERROR_ERR, "GetNodeProbs_bn: node %s has no table", node->name);
        return NULL;
    }
    return node->probs + row * node->num_states;
}

void RetractNodeFindings_bn(node_bn *node)
{
    node->finding = -1;
    changed(node);
}

void EnterFinding_bn(node_bn *node, int state)
{
    if (state < 0 || state >= node->num_states) {
        report(node->net->env, ERROR_ERR, "EnterFinding_bn: state %d out of range for node %s", state, node->name);
        return;
    }
    node->finding = state;
    changed(node);
}

/* A continuous node's state whose interval holds the value (the last interval includes its upper
   end), or a discrete node's state whose level equals it; -1 if none. */
static int value_state(const node_bn *node, double value)
{
    int i;
    for (i = 0; i < node->num_states && node->num_levels > (node->discrete ? 0 : 1); i++)
        if (node->discrete ? value == node->levels[i]
            : value >= node->levels[i] && (value < node->levels[i + 1] || (i == node->num_states - 1 && value == node->levels[i + 1])))
            return i;
    return -1;
}

void EnterNodeValue_bn(node_bn *node, double value)
{
    int state = value_state(node, value);
    if (state < 0)
        report(node->net->env, ERROR_ERR, "EnterNodeValue_bn: value %g fits no state of node %s", value, node->name);
    else
        EnterFinding_bn(node, state);
}

/* ---------------------------------------------------------------- beliefs */

/* Exact posteriors of every node given the findings: the joint is enumerated, with the nodes
   that have a finding held at it. */
static int update_beliefs(net_bn *net)
{
    int n = net->nodes.num, i, k, total_states = 0;
    int *state = calloc(n, sizeof(int)), *offset = calloc(n, sizeof(int));
    double total = 0, *acc;
    for (i = 0; i < n; i++) {
        node_bn *node = net->nodes.nodes[i];
        offset[i] = total_states;
        total_states += node->num_states;
        state[i] = node->finding >= 0 ? node->finding : 0;
    }
    acc = calloc(total_states, sizeof(double));
    for (;;) {
        double p = 1;
        for (i = 0; i < n && p > 0; i++) {
            node_bn *node = net->nodes.nodes[i];
            int row = 0;
            for (k = 0; k < node->parents.num; k++) {
                node_bn *parent = node->parents.nodes[k];
                int j = 0;
                while (net->nodes.nodes[j] != parent) j++;
                row = row * parent->num_states + state[j];
            }
            p *= node->probs[row * node->num_states + state[i]];
        }
        if (p > 0) {
            total += p;
            for (i = 0; i < n; i++) acc[offset[i] + state[i]] += p;
        }
        /* next combination, the last node varying fastest */
        for (i = n - 1; i >= 0; i--) {
            node_bn *node = net->nodes.nodes[i];
            if (node->finding >= 0) continue;
            if (++state[i] < node->num_states) break;
            state[i] = 0;
        }
        if (i < 0) break;
    }
    if (total > 0) {
        for (i = 0; i < n; i++) {
            node_bn *node = net->nodes.nodes[i];
            for (k = 0; k < node->num_states; k++)
                node->beliefs[k] = node->finding >= 0 ? (k == node->finding) : (float)(acc[offset[i] + k] / total);
        }
        net->beliefs_ok = 1;
    } else
        report(net->env, ERROR_ERR, "The findings entered in net %s are contradictory (their probability is 0)", net->name);
    free(state);
    free(offset);
    free(acc);
    return net->beliefs_ok;
}

const float *GetNodeBeliefs_bn(node_bn *node)
{
    if (!node->net->compiled) {
        report(node->net->env, ERROR_ERR, "GetNodeBeliefs_bn: net %s has not been compiled", node->net->name);
        return NULL;
    }
    if (!node->net->beliefs_ok && !update_beliefs(node->net)) return NULL;
    return node->beliefs;
}

double GetNodeExpectedValue_bn(node_bn *node, double *std_dev, double *x3, double *x4)
{
    const float *beliefs;
    double mean = 0, var = 0, *value;
    int i;
    if (node->num_levels < (node->discrete ? 1 : 2)) {
        report(node->net->env, ERROR_ERR, "GetNodeExpectedValue_bn: node %s has no numeric states", node->name);
        return 0;
    }
    if (!(beliefs = GetNodeBeliefs_bn(node))) return 0;
    value = malloc(node->num_states * sizeof(double));
    for (i = 0; i < node->num_states; i++)
        value[i] = node->discrete ? node->levels[i] : (node->levels[i] + node->levels[i + 1]) / 2;
    for (i = 0; i < node->num_states; i++) mean += beliefs[i] * value[i];
    for (i = 0; i < node->num_states; i++) var += beliefs[i] * (value[i] - mean) * (value[i] - mean);
    if (std_dev) *std_dev = sqrt(var);
    free(value);
    return mean;
}

/* ------------------------------------------------------------- equations */

void SetNodeEquation_bn(node_bn *node, const char *eqn)
{
    free(node->equation);
    node->equation = copy(eqn);
}

static double normal_cdf(double x, double mean, double sd)
{
    return 0.5 * erfc(-(x - mean) / (sd * sqrt(2.0)));
}

/* Only the equation "p(X) = NormalDist(X,mean,sd)" is known: every row of X's table becomes the
   normal distribution's mass over each of X's level intervals, normalised. */
void EquationToTable_bn(node_bn *node, int num_samples, char samp_unc, char add_exist)
{
    char lhs[128], arg[128], end = 0;
    double mean, sd, sum = 0;
    int i, rows = table_rows(node);
    float *row;
    if (!node->equation || sscanf(node->equation, " p ( %127[^) ] ) = NormalDist ( %127[^, ] , %lf , %lf %c",
                                  lhs, arg, &mean, &sd, &end) != 5 || end != ')'
        || strcmp(lhs, node->name) || strcmp(arg, node->name) || sd <= 0 || node->discrete || node->num_levels < 2) {
        report(node->net->env, ERROR_ERR, "EquationToTable_bn: can't make a table for node %s from equation '%s'",
               node->name, node->equation ? node->equation : "");
        return;
    }
    make_table(node);
    row = node->probs;
    for (i = 0; i < node->num_states; i++) {
        row[i] = (float)(normal_cdf(node->levels[i + 1], mean, sd) - normal_cdf(node->levels[i], mean, sd));
        sum += row[i];
    }
    if (sum <= 0) {
        report(node->net->env, ERROR_ERR, "EquationToTable_bn: NormalDist(%g,%g) lies outside the levels of node %s", mean, sd, node->name);
        return;
    }
    for (i = 0; i < node->num_states; i++) row[i] = (float)(row[i] / sum);
    for (i = 1; i < rows; i++) memcpy(node->probs + i * node->num_states, row, node->num_states * sizeof(float));
    changed(node);
}

/* ------------------------------------------------------------------- nets */

static void free_strings(char **s, int n)
{
    int i;
    for (i = 0; s && i < n; i++) free(s[i]);
    free(s);
}

int DeleteNet_bn(net_bn *net)
{
    int i;
    if (!net) return 0;
    for (i = 0; i < net->nodes.num; i++) {
        node_bn *node = net->nodes.nodes[i];
        free(node->name);
        free_strings(node->states, node->num_states);
        free_strings(node->parent_names.items, node->parent_names.num);
        free_strings(node->table_words.items, node->table_words.num);
        free(node->levels);
        free(node->parents.nodes);
        free(node->probs);
        free(node->beliefs);
        free(node->equation);
        free(node);
    }
    free(net->nodes.nodes);
    free(net->name);
    free(net);
    return 0;
}

const char *GetNetName_bn(const net_bn *net)
{
    return net->name;
}

const nodelist_bn *GetNetNodes_bn(const net_bn *net)
{
    return &net->nodes;
}

node_bn *GetNodeNamed_bn(const char *name, const net_bn *net)
{
    int i;
    for (i = 0; i < net->nodes.num; i++)
        if (strcmp(net->nodes.nodes[i]->name, name) == 0) return net->nodes.nodes[i];
    return NULL;
}

int SetNetAutoUpdate_bn(net_bn *net, int autoupdate)
{
    int old = net->autoupdate;
    net->autoupdate = autoupdate;
    return old;
}

void CompileNet_bn(net_bn *net)
{
    int i;
    for (i = 0; i < net->nodes.num; i++) {
        char complete = 0;
        HasNodeTable_bn(net->nodes.nodes[i], &complete);
        if (!complete) {
            report(net->env, ERROR_ERR, "CompileNet_bn: node %s has no complete table", net->nodes.nodes[i]->name);
            return;
        }
    }
    net->compiled = 1;
    net->beliefs_ok = 0;
}

void RetractNetFindings_bn(net_bn *net)
{
    int i;
    for (i = 0; i < net->nodes.num; i++) net->nodes.nodes[i]->finding = -1;
    net->beliefs_ok = 0;
}

/* ------------------------------------------------------------ .dne files */

typedef struct {
    const char *p;
    char tok[1024];
    int type;               /* 'w' word or number, 's' string, a punctuation character, 0 at the end */
    int line;
    char error[256];
    jmp_buf fail;
} parser;

static void syntax_error(parser *ps, const char *what)
{
    snprintf(ps->error, sizeof ps->error, "line %d: %s", ps->line, what);
    longjmp(ps->fail, 1);
}

static void next(parser *ps)
{
    int n = 0;
    for (;;) {
        while (isspace((unsigned char)*ps->p)) if (*ps->p++ == '\n') ps->line++;
        if (ps->p[0] == '/' && ps->p[1] == '/') while (*ps->p && *ps->p != '\n') ps->p++;
        else break;
    }
    if (!*ps->p) {
        ps->type = 0;
        ps->tok[0] = 0;
    } else if (*ps->p == '"') {
        ps->type = 's';
        for (ps->p++; *ps->p && *ps->p != '"'; ps->p++) {
            if (*ps->p == '\\' && ps->p[1]) ps->p++;
            if (*ps->p == '\n') ps->line++;
            if (n < (int)sizeof ps->tok - 1) ps->tok[n++] = *ps->p;
        }
        if (!*ps->p) syntax_error(ps, "unterminated string");
        ps->p++;
        ps->tok[n] = 0;
    } else if (isalnum((unsigned char)*ps->p) || strchr("_.+-@", *ps->p)) {
        ps->type = 'w';
        while (isalnum((unsigned char)*ps->p) || strchr("_.+-@", *ps->p)) {
            if (n < (int)sizeof ps->tok - 1) ps->tok[n++] = *ps->p;
            ps->p++;
        }
        ps->tok[n] = 0;
    } else {
        ps->type = *ps->p++;
        ps->tok[0] = (char)ps->type;
        ps->tok[1] = 0;
    }
}

static void expect(parser *ps, int type)
{
    char what[64];
    if (ps->type != type) {
        snprintf(what, sizeof what, "'%c' expected before '%.20s'", type == 'w' ? 'w' : type, ps->tok);
        syntax_error(ps, what);
    }
    next(ps);
}

/* A value: a word, a string, or a parenthesised list, nested lists flattened into one. */
static void parse_value(parser *ps, words *w)
{
    if (ps->type == '(') {
        next(ps);
        while (ps->type != ')') {
            parse_value(ps, w);
            if (ps->type == ',') next(ps);
            else if (ps->type != ')') syntax_error(ps, "',' or ')' expected in a list");
        }
        next(ps);
    } else if (ps->type == 'w' || ps->type == 's') {
        w->items = realloc(w->items, (w->num + 1) * sizeof(char *));
        w->items[w->num++] = copy(ps->tok);
        next(ps);
    } else
        syntax_error(ps, "value expected");
}

static void skip_block(parser *ps)
{
    int depth = 1;
    expect(ps, '{');
    while (depth > 0) {
        if (!ps->type) syntax_error(ps, "'}' expected");
        if (ps->type == '{') depth++;
        if (ps->type == '}') depth--;
        next(ps);
    }
    expect(ps, ';');
}

static double number(parser *ps, const char *s)
{
    char *end;
    double d;
    if (strcmp(s, "INFINITY") == 0 || strcmp(s, "+INFINITY") == 0) return HUGE_VAL;
    if (strcmp(s, "-INFINITY") == 0) return -HUGE_VAL;
    d = strtod(s, &end);
    if (*end) syntax_error(ps, "number expected");
    return d;
}

static void parse_node(parser *ps, net_bn *net)
{
    static const char *kinds[] = {"NATURE", "CONSTANT", "DECISION", "UTILITY", "DISCONNECTED", "ADVERSARY"};
    node_bn *node = calloc(1, sizeof(node_bn));
    int i;
    node->net = net;
    node->kind = 1;
    node->discrete = 1;
    node->finding = -1;
    node->name = copy(ps->tok);
    list_add(&net->nodes, node);
    expect(ps, 'w');
    expect(ps, '{');
    while (ps->type != '}') {
        char key[64];
        words w = {0, NULL};
        if (ps->type != 'w') syntax_error(ps, "attribute expected in node");
        snprintf(key, sizeof key, "%s", ps->tok);
        next(ps);
        if (ps->type != '=') {
            if (ps->type == 'w') next(ps);
            skip_block(ps);
            continue;
        }
        next(ps);
        parse_value(ps, &w);
        expect(ps, ';');
        if (strcmp(key, "kind") == 0 && w.num == 1) {
            for (i = 0; i < 6; i++)
                if (strcmp(w.items[0], kinds[i]) == 0) node->kind = i + 1;
        } else if (strcmp(key, "discrete") == 0 && w.num == 1)
            node->discrete = strcmp(w.items[0], "TRUE") == 0;
        else if (strcmp(key, "states") == 0) {
            free_strings(node->states, node->num_states);
            node->states = w.items;
            node->num_states = w.num;
            continue;
        } else if (strcmp(key, "levels") == 0) {
            node->levels = malloc(w.num * sizeof(double));
            node->num_levels = w.num;
            for (i = 0; i < w.num; i++) node->levels[i] = number(ps, w.items[i]);
        } else if (strcmp(key, "parents") == 0) {
            free_strings(node->parent_names.items, node->parent_names.num);
            node->parent_names = w;
            continue;
        } else if (strcmp(key, "probs") == 0 || strcmp(key, "functable") == 0) {
            free_strings(node->table_words.items, node->table_words.num);
            node->table_words = w;
            node->functable = strcmp(key, "functable") == 0;
            continue;
        }
        free_strings(w.items, w.num);
    }
    next(ps);
    expect(ps, ';');
}

/* Resolves parents, counts states and turns the probs or functable words into the table. */
static void finish_node(parser *ps, net_bn *net, node_bn *node)
{
    words *table = &node->table_words;
    int i, rows;
    char what[256];
    if (!node->states) node->num_states = node->discrete ? node->num_levels : node->num_levels - 1;
    if (node->num_states < 1) {
        snprintf(what, sizeof what, "node %s has no states", node->name);
        syntax_error(ps, what);
    }
    for (i = 0; i < node->parent_names.num; i++) {
        node_bn *parent = GetNodeNamed_bn(node->parent_names.items[i], net);
        if (!parent) {
            snprintf(what, sizeof what, "node %s has an unknown parent %s", node->name, node->parent_names.items[i]);
            syntax_error(ps, what);
        }
        list_add(&node->parents, parent);
    }
    node->beliefs = calloc(node->num_states, sizeof(float));
    if (!table->num) return;
    rows = table_rows(node);
    if (table->num != (node->functable ? rows : rows * node->num_states)) {
        snprintf(what, sizeof what, "node %s has a table of the wrong size", node->name);
        syntax_error(ps, what);
    }
    node->probs = calloc(rows * node->num_states, sizeof(float));
    for (i = 0; i < table->num; i++) {
        if (node->functable) {
            int state = GetStateNamed_bn(table->items[i], node);
            if (state < 0) state = value_state(node, number(ps, table->items[i]));
            if (state < 0) syntax_error(ps, "functable value fits no state");
            node->probs[i * node->num_states + state] = 1;
        } else
            node->probs[i] = (float)number(ps, table->items[i]);
    }
}

net_bn *ReadNet_bn(stream_ns *file, int visual)
{
    net_bn *volatile net = NULL;
    parser ps;
    char *text;
    long size;
    int i;
    FILE *f = fopen(file->filename, "rb");
    if (!f) {
        report(file->env, ERROR_ERR, "ReadNet_bn: can't open file '%s'", file->filename);
        return NULL;
    }
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = calloc(size + 1, 1);
    size = (long)fread(text, 1, size, f);
    fclose(f);
    memset(&ps, 0, sizeof ps);
    ps.p = text;
    ps.line = 1;
    if (setjmp(ps.fail)) {
        DeleteNet_bn(net);
        free(text);
        report(file->env, ERROR_ERR, "ReadNet_bn: error in file '%s', %s", file->filename, ps.error);
        return NULL;
    }
    next(&ps);
    if (ps.type != 'w' || strcmp(ps.tok, "bnet") != 0) syntax_error(&ps, "'bnet' expected");
    next(&ps);
    net = calloc(1, sizeof(net_bn));
    net->env = file->env;
    net->autoupdate = 1;
    net->name = copy(ps.tok);
    expect(&ps, 'w');
    expect(&ps, '{');
    while (ps.type != '}') {
        char key[64];
        words w = {0, NULL};
        if (ps.type != 'w') syntax_error(&ps, "attribute expected in bnet");
        snprintf(key, sizeof key, "%s", ps.tok);
        next(&ps);
        if (strcmp(key, "node") == 0 && ps.type == 'w')
            parse_node(&ps, net);
        else if (ps.type == '=') {
            next(&ps);
            parse_value(&ps, &w);
            expect(&ps, ';');
            if (strcmp(key, "autoupdate") == 0 && w.num == 1) net->autoupdate = strcmp(w.items[0], "TRUE") == 0;
            free_strings(w.items, w.num);
        } else {
            if (ps.type == 'w') next(&ps);
            skip_block(&ps);
        }
    }
    next(&ps);
    expect(&ps, ';');
    if (net->nodes.num > LIMITED_MAX_NODES) {
        char what[128];
        snprintf(what, sizeof what, "net has %d nodes, more than the %d allowed in limited mode (no licence)",
                 net->nodes.num, LIMITED_MAX_NODES);
        syntax_error(&ps, what);
    }
    for (i = 0; i < net->nodes.num; i++) finish_node(&ps, net, net->nodes.nodes[i]);
    free(text);
    return net;
}

static void write_probs(FILE *f, const node_bn *node, int depth, int *index)
{
    int i, n = depth < node->parents.num ? node->parents.nodes[depth]->num_states : node->num_states;
    fputc('(', f);
    for (i = 0; i < n; i++) {
        if (i) fputs(", ", f);
        if (depth < node->parents.num) write_probs(f, node, depth + 1, index);
        else fprintf(f, "%.9g", node->probs[(*index)++]);
    }
    fputc(')', f);
}

void WriteNet_bn(const net_bn *net, stream_ns *file)
{
    static const char *kinds[] = {"NATURE", "CONSTANT", "DECISION", "UTILITY", "DISCONNECTED", "ADVERSARY"};
    int i, k, index = 0;
    FILE *f = net ? fopen(file->filename, "w") : NULL;
    if (!f) {
        report(file->env, ERROR_ERR, "WriteNet_bn: can't write file '%s'", file->filename);
        return;
    }
    fprintf(f, "// ~->[DNET-1]->~\n\nbnet %s {\nautoupdate = %s;\n", net->name, net->autoupdate ? "TRUE" : "FALSE");
    for (i = 0; i < net->nodes.num; i++) {
        const node_bn *node = net->nodes.nodes[i];
        fprintf(f, "\nnode %s {\n\tkind = %s;\n\tdiscrete = %s;\n", node->name, kinds[node->kind - 1], node->discrete ? "TRUE" : "FALSE");
        if (node->states) {
            fputs("\tstates = (", f);
            for (k = 0; k < node->num_states; k++) fprintf(f, "%s%s", k ? ", " : "", node->states[k]);
            fputs(");\n", f);
        }
        if (node->num_levels) {
            fputs("\tlevels = (", f);
            for (k = 0; k < node->num_levels; k++) fprintf(f, "%s%.17g", k ? ", " : "", node->levels[k]);
            fputs(");\n", f);
        }
        fputs("\tparents = (", f);
        for (k = 0; k < node->parents.num; k++) fprintf(f, "%s%s", k ? ", " : "", node->parents.nodes[k]->name);
        fputs(");\n", f);
        if (node->probs) {
            fputs("\tprobs = ", f);
            index = 0;
            write_probs(f, node, 0, &index);
            fputs(";\n", f);
        }
        fputs("\t};\n", f);
    }
    fputs("};\n", f);
    fclose(f);
}
