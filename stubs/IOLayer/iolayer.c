/* Stand-in for the native IO layer "Ixvalia.Pni.IO.Unmanaged.dll" (the maker's device-side library, absent and not
 * rebuilt). Plain C, no external libraries; build.sh makes libIxvalia.Pni.IO.Unmanaged.dll.so, a name .NET probes on
 * Linux. It exports the five API_ functions 018 IOLayerManagedWrapper declares and answers every requested operation,
 * once per device and operation, through the callback the C# side registered (IOProgressResponse JSON, 019).
 * It talks SNMP/CLI/NetConf to no device: it keeps per device address the parameters earlier sets wrote and the
 * credentials it holds (SNMP "public"/"private", no v3 user, CLI "admin"/"admin" until a SetLocalUser changes them) and
 * answers gets from them, with defaults for a device it has not seen (DeviceFamily from PNI_IO_STUB_FAMILY, for all or
 * per address, else MSPS); a device identification passes only for the OS of the device's family.
 * File transfers are done for real: a load reads the local file, else pulls it from the given server (TFTP, or HTTP
 * for LoadFirmwareToDevice_5); a save writes the device's parameters to the local path (SFTP) or pushes them to the
 * server by TFTP write. Other credentials, a missing file or a failed transfer answer "failed" with an error. */
#include <arpa/inet.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

typedef void (*cb_t)(const char *json);
typedef struct kv { char *k, *v; struct kv *next; } kv;
typedef struct dev { char *ip, *user, *pwd, *rc, *wc, *fw; kv *p; struct dev *next; } dev;
typedef struct { char *s; size_t n, cap; } buf;

static cb_t get_cb, set_cb;
static dev *devs;
static char *cancelled[16];
static unsigned ncancel;
static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;

/* ---- tiny JSON scanner: pointers into the request text ---- */
static const char *ws(const char *p) { while (p && (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n')) p++; return p; }
static const char *skip(const char *p)
{
    int d = 0;
    p = ws(p);
    if (*p == '"') { for (p++; *p && *p != '"'; p++) if (*p == '\\' && p[1]) p++; return *p ? p + 1 : p; }
    if (*p != '{' && *p != '[') { while (*p && !strchr(",}] \t\r\n", *p)) p++; return p; }
    do {
        if (*p == '"') { p = skip(p); continue; }
        if (*p == '{' || *p == '[') d++; else if (*p == '}' || *p == ']') d--;
        p++;
    } while (*p && d);
    return p;
}
static char *str(const char *p) /* decoded copy of a JSON string, NULL for null/absent */
{
    p = ws(p);
    if (!p || *p != '"') return NULL;
    char *o = malloc(strlen(p) + 1), *q = o;
    for (p++; *p && *p != '"'; p++) {
        if (*p != '\\') { *q++ = *p; continue; }
        switch (*++p) {
        case 'n': *q++ = '\n'; break; case 't': *q++ = '\t'; break; case 'r': *q++ = '\r'; break;
        case 'b': *q++ = '\b'; break; case 'f': *q++ = '\f'; break;
        case 'u': {
            unsigned c = (unsigned)strtoul((char[5]){p[1], p[2], p[3], p[4], 0}, NULL, 16);
            p += 4;
            if (c < 0x80) *q++ = (char)c;
            else if (c < 0x800) { *q++ = (char)(0xC0 | c >> 6); *q++ = (char)(0x80 | (c & 63)); }
            else { *q++ = (char)(0xE0 | c >> 12); *q++ = (char)(0x80 | (c >> 6 & 63)); *q++ = (char)(0x80 | (c & 63)); }
            break;
        }
        default: *q++ = *p;
        }
    }
    *q = 0;
    return o;
}
static const char *field(const char *obj, const char *key) /* value of key in this object, NULL if absent */
{
    obj = ws(obj);
    if (!obj || *obj != '{') return NULL;
    for (const char *p = ws(obj + 1); *p == '"';) {
        char *k = str(p);
        int hit = !strcmp(k, key);
        free(k);
        p = ws(ws(skip(p)) + 1);
        if (hit) return p;
        p = ws(skip(p));
        if (*p == ',') p = ws(p + 1);
    }
    return NULL;
}
static const char *item(const char *arr, int i) /* i-th element of an array, NULL past the end */
{
    arr = ws(arr);
    if (!arr || *arr != '[') return NULL;
    const char *p = ws(arr + 1);
    for (; *p && *p != ']'; i--) {
        if (!i) return p;
        p = ws(skip(p));
        if (*p == ',') p = ws(p + 1);
    }
    return NULL;
}
static char *fstr(const char *obj, const char *key) { return str(field(obj, key)); }
static int same(const char *obj, const char *key, const char *held)
{
    char *v = fstr(obj, key);
    int r = !strcmp(v ? v : "", held); /* null counts as empty */
    free(v);
    return r;
}

/* ---- output ---- */
static void put(buf *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) b->s = realloc(b->s, b->cap = (b->n + n + 1) * 2);
    memcpy(b->s + b->n, s, n);
    b->s[b->n += n] = 0;
}
static void puts_(buf *b, const char *s) { put(b, s, strlen(s)); }
static void putj(buf *b, const char *s) /* JSON string literal or null */
{
    char e[8];
    if (!s) { puts_(b, "null"); return; }
    puts_(b, "\"");
    for (; *s; s++) {
        if (*s == '"' || *s == '\\') { e[0] = '\\'; e[1] = *s; put(b, e, 2); }
        else if ((unsigned char)*s < 32) { snprintf(e, sizeof e, "\\u%04x", *s); puts_(b, e); }
        else put(b, s, 1);
    }
    puts_(b, "\"");
}
static void param(buf *b, const char *name, const char *value, const char *error)
{
    puts_(b, b->s[b->n - 1] == '[' ? "{\"name\":" : ",{\"name\":");
    putj(b, name);
    puts_(b, ",\"value\":");
    putj(b, value);
    puts_(b, ",\"Error Description\":");
    putj(b, error);
    puts_(b, "}");
}

/* ---- device state (caller holds mx) ---- */
static void set_s(char **f, const char *v) { free(*f); *f = strdup(v ? v : ""); }
static dev *device(const char *ip)
{
    dev *d;
    for (d = devs; d; d = d->next) if (!strcmp(d->ip, ip)) return d;
    d = calloc(1, sizeof *d);
    d->ip = strdup(ip);
    set_s(&d->user, "admin"); set_s(&d->pwd, "admin"); set_s(&d->rc, "public"); set_s(&d->wc, "private"); set_s(&d->fw, "");
    d->next = devs;
    return devs = d;
}
static const char *get_p(dev *d, const char *k)
{
    for (kv *p = d->p; p; p = p->next) if (!strcmp(p->k, k)) return p->v;
    return NULL;
}
static void set_p(dev *d, const char *k, const char *v)
{
    kv *p;
    for (p = d->p; p && strcmp(p->k, k); p = p->next);
    if (!p) { p = calloc(1, sizeof *p); p->k = strdup(k); p->next = d->p; d->p = p; }
    set_s(&p->v, v);
}
static void forget(dev *d)
{
    for (kv *p = d->p, *n; p; p = n) { n = p->next; free(p->k); free(p->v); free(p); }
    d->p = NULL;
    set_s(&d->user, "admin"); set_s(&d->pwd, "admin"); set_s(&d->rc, "public"); set_s(&d->wc, "private"); set_s(&d->fw, "");
}
static const char *fallback(dev *d, const char *k, char *tmp) /* value of a device this layer has not been told */
{
    if (!strcmp(k, "DeviceFamily")) { /* PNI_IO_STUB_FAMILY: "ROS" for all, or per address "10.0.0.7=ROS;10.0.0.8=MSPS W;MSPS" */
        const char *e = getenv("PNI_IO_STUB_FAMILY"), *all = "MSPS", *eq, *sc;
        size_t n = strlen(d->ip);
        for (; e && *e; e = sc ? sc + 1 : "") {
            eq = strchr(e, '='); sc = strchr(e, ';');
            if (!eq || (sc && sc < eq)) { snprintf(tmp, 64, "%.*s", (int)(sc ? sc - e : (long)strlen(e)), e); all = tmp; }
            else if ((size_t)(eq - e) == n && !strncmp(e, d->ip, n)) {
                snprintf(tmp, 64, "%.*s", (int)(sc ? sc - eq - 1 : (long)strlen(eq + 1)), eq + 1);
                return tmp;
            }
        }
        return all;
    }
    if (!strcmp(k, "Device Type")) return "PNI stand-in device";
    if (!strcmp(k, "DHCP Mode")) return "Static";
    if (!strcmp(k, "IPAddress")) return d->ip;
    if (!strcmp(k, "Firmware version") || !strcmp(k, "Software version")) return *d->fw ? d->fw : "V1.0";
    if (strstr(k, "erial")) { snprintf(tmp, 64, "SN-%s", d->ip); return tmp; }
    return "";
}

/* ---- transfers to the server the request names ---- */
static int addr(const char *host, const char *port, struct sockaddr_in *a)
{
    memset(a, 0, sizeof *a);
    a->sin_family = AF_INET;
    a->sin_port = htons((unsigned short)atoi(port));
    return inet_pton(AF_INET, host, &a->sin_addr) == 1 ? 0 : -1;
}
/* TFTP (RFC 1350, octet, 512-byte blocks): pull a file (wr 0, counts its bytes) or push data (wr 1). 0 on success. */
static int tftp(const char *host, const char *port, const char *file, int wr, const char *data, size_t len, long *bytes, char *err)
{
    struct sockaddr_in a, from;
    socklen_t fl = sizeof from;
    struct timeval tv = {2, 0};
    unsigned char pk[516], in[516];
    int s, n, tries = 0, pn, done = 0;
    unsigned short blk = 0, b;
    *bytes = 0;
    if (addr(host, port, &a) || (s = socket(AF_INET, SOCK_DGRAM, 0)) < 0) {
        snprintf(err, 256, "Error : Invalid server address %s", host);
        return -1;
    }
    setsockopt(s, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
    pn = snprintf((char *)pk + 2, 500, "%s%coctet", file, 0) + 3;
    pk[0] = 0; pk[1] = wr ? 2 : 1;
    while (sendto(s, pk, pn, 0, (struct sockaddr *)&a, sizeof a) >= 0) { /* (re)send the last packet */
        if ((n = (int)recvfrom(s, in, sizeof in, 0, (struct sockaddr *)&from, &fl)) < 0) {
            if (++tries > 3) break;
            continue;
        }
        if (n < 4) continue;
        if (in[1] == 5) { in[n < 516 ? n : 515] = 0; snprintf(err, 256, "Error : %.120s (%.100s)", (char *)in + 4, file); close(s); return -1; }
        b = (unsigned short)(in[2] << 8 | in[3]);
        a = from; tries = 0;
        if (!wr && in[1] == 3) {
            if (b == (unsigned short)(blk + 1)) { blk = b; *bytes += n - 4; done = n < 516; }
            pk[1] = 4; pk[2] = in[2]; pk[3] = in[3]; pn = 4;
            if (done) { sendto(s, pk, pn, 0, (struct sockaddr *)&a, sizeof a); close(s); return 0; }
        } else if (wr && in[1] == 4 && b == blk) {
            if (done) { close(s); return 0; }
            size_t off = (size_t)blk * 512, c = off < len ? (len - off > 512 ? 512 : len - off) : 0;
            blk++; done = c < 512; *bytes += (long)c;
            pk[1] = 3; pk[2] = blk >> 8; pk[3] = blk & 255; memcpy(pk + 4, data + off, c); pn = (int)c + 4;
        }
    }
    close(s);
    snprintf(err, 256, "Error : No answer from server %s:%s", host, port);
    return -1;
}
/* HTTP GET of /file from host:port, counting the body bytes. 0 on status 200. */
static int http_get(const char *host, const char *port, const char *file, long *bytes, char *err)
{
    struct sockaddr_in a;
    char rq[1024], in[4096], *e;
    int s = -1, n, st = 0;
    *bytes = 0;
    if (addr(host, port, &a) || (s = socket(AF_INET, SOCK_STREAM, 0)) < 0 || connect(s, (struct sockaddr *)&a, sizeof a)) {
        if (s >= 0) close(s);
        snprintf(err, 256, "Error : Cannot connect to %s:%s", host, port);
        return -1;
    }
    n = snprintf(rq, sizeof rq, "GET /%s HTTP/1.0\r\nHost: %s\r\n\r\n", *file == '/' ? file + 1 : file, host);
    send(s, rq, n, 0);
    while ((n = (int)recv(s, in, sizeof in - 1, 0)) > 0) {
        if (st) { *bytes += n; continue; }
        in[n] = 0;
        st = atoi(in + 9);
        *bytes += (e = strstr(in, "\r\n\r\n")) ? n - (e + 4 - in) : 0;
    }
    close(s);
    if (st == 200) return 0;
    snprintf(err, 256, "Error : File %s not found on server (HTTP %d)", file, st);
    return -1;
}

/* ---- one operation on one device ---- */
static void answer(const char *session, const char *ip, const char *op, int is_get, cb_t cb)
{
    char *action = fstr(op, "actionName"), *name, *file = NULL, *srv = NULL, *port = NULL, err[256] = "", tmp[64];
    const char *tp = field(op, "taskParameters"), *q;
    buf b = {0};
    long bytes = 0;
    int i, ok = 1;
    if (!action) action = strdup("");
    for (i = 0; (q = item(tp, i)); i++) {
        name = fstr(q, "name");
        char *v = fstr(q, "value");
        if (name && !strcmp(name, "File name")) { file = v; v = NULL; }
        else if (name && !strcmp(name, "Server address")) { srv = v; v = NULL; }
        else if (name && !strcmp(name, "Server port")) { port = v; v = NULL; }
        free(name); free(v);
    }
    puts_(&b, "{\"sessionIdentifier\":"); putj(&b, session);
    puts_(&b, ",\"ipAddress\":"); putj(&b, ip);
    puts_(&b, ",\"actionName\":"); putj(&b, action);
    puts_(&b, is_get ? ",\"actionType\":\"get\"" : ",\"actionType\":\"set\"");

    if (file && (strstr(action, "Load") || strstr(action, "Save") || strstr(action, "Download"))) {
        char *f = file, *bar = strstr(file, " | "), *colon = strchr(file, ':');
        FILE *fp;
        if (bar) *bar = 0; /* "<file> | <target version>" */
        if (strstr(action, "Load")) {
            if ((fp = fopen(f, "rb")) || (colon && (fp = fopen(colon + 1, "rb")))) { fseek(fp, 0, SEEK_END); bytes = ftell(fp); fclose(fp); }
            else if (srv && *srv && port && strstr(action, "_5")) ok = !http_get(srv, port, f, &bytes, err);
            else if (srv && *srv && port) ok = !tftp(srv, port, f, 0, NULL, 0, &bytes, err);
            else ok = 0, snprintf(err, sizeof err, "Error : File %s does not exist", f);
            pthread_mutex_lock(&mx);
            dev *d = device(ip);
            char *ow = NULL;
            for (i = 0; (q = item(tp, i)); i++) if (same(q, "name", "Overwrite firmware")) ow = fstr(q, "value");
            if (ok && strstr(action, "Firmware") && ow && strcmp(ow, "Always") && !strcmp(d->fw, f))
                ok = 0, snprintf(err, sizeof err, "Error : Firmware image is already loaded");
            else if (ok && strstr(action, "Firmware")) set_s(&d->fw, f);
            free(ow);
            pthread_mutex_unlock(&mx);
        } else { /* save from the device: "<device file>:<path>" */
            buf c = {0};
            const char *dst = colon ? colon + 1 : f;
            if (colon) *colon = 0;
            snprintf(tmp, sizeof tmp, "# %s of ", colon ? f : "file");
            puts_(&c, tmp); puts_(&c, ip); puts_(&c, "\n");
            pthread_mutex_lock(&mx);
            for (kv *p = device(ip)->p; p; p = p->next) { puts_(&c, p->k); puts_(&c, "="); puts_(&c, p->v); puts_(&c, "\n"); }
            pthread_mutex_unlock(&mx);
            if (srv && *srv && port) ok = !tftp(srv, port, dst, 1, c.s, c.n, &bytes, err);
            else if ((fp = fopen(dst, "wb"))) { bytes = (long)fwrite(c.s, 1, c.n, fp); fclose(fp); }
            else ok = 0, snprintf(err, sizeof err, "Error : Cannot write %s", dst);
            if (colon) *colon = ':';
            free(c.s);
        }
        if (bar) *bar = ' ';
    }
    pthread_mutex_lock(&mx);
    for (i = 0; i < 16; i++) if (cancelled[i] && session && !strcmp(cancelled[i], session)) ok = 0, snprintf(err, sizeof err, "Error : Cancelled");
    dev *d = device(ip);
    if (strstr(action, "DeviceInformation_ROS") || strstr(action, "ScanInfo") || strstr(action, "ROX2Device")) { /* identification */
        const char *f = get_p(d, "DeviceFamily") ? get_p(d, "DeviceFamily") : fallback(d, "DeviceFamily", tmp);
        int os = !strcmp(f, "ROS") ? 'R' : !strcmp(f, "ROX2") ? 'X' : 'S'; /* only a device of the action's OS answers */
        if (os != (strstr(action, "_ROS") ? 'R' : strstr(action, "ROX2") ? 'X' : 'S')) ok = 0, snprintf(err, sizeof err, "Error : No answer from %s", ip);
    }
    puts_(&b, ok ? ",\"actionStatus\":\"passed\",\"resultData\":[" : ",\"actionStatus\":\"failed\",\"resultData\":[");
    if (!ok) param(&b, "Description", err, err);
    else {
        for (i = 0; (q = item(tp, i)); i++) {
            name = fstr(q, "name");
            char *v = fstr(q, "value");
            if (!name) { free(v); continue; }
            if (is_get) param(&b, name, get_p(d, name) ? get_p(d, name) : fallback(d, name, tmp), NULL);
            else {
                if (strstr(action, "ocalUser") || strstr(action, "ocaluser")) {
                    if (!strcmp(name, "User name")) set_s(&d->user, v);
                    if (!strcmp(name, "Password")) set_s(&d->pwd, v);
                } else if (strstr(name, "read/write community")) set_s(&d->wc, v);
                else if (strstr(name, "read community")) set_s(&d->rc, v);
                if (!file) set_p(d, name, v); /* transfer parameters are not device settings */
                param(&b, name, v, NULL);
            }
            free(name); free(v);
        }
        if (strstr(action, "FactoryDefault")) forget(d);
        if (file) { snprintf(tmp, sizeof tmp, "%ld", bytes); param(&b, "Bytes transferred", tmp, NULL); }
        snprintf(err, sizeof err, "%s passed", action);
        param(&b, "Description", err, NULL);
    }
    pthread_mutex_unlock(&mx);
    puts_(&b, "],\"messageType\":\"result\",\"messageStatus\":\"\",\"progressPercentage\":\"100\"}");
    if (cb) cb(b.s);
    free(b.s); free(action); free(file); free(srv); free(port);
}

static int holds(const char *ip, const char *cred) /* 1 when the request's credentials are the ones held */
{
    const char *snmp = field(cred, "snmpWrite"), *cli = field(cred, "cli");
    pthread_mutex_lock(&mx);
    dev *d = device(ip);
    int ok = (!cli || (same(cli, "userId", d->user) && same(cli, "password", d->pwd)))
        && (!snmp || (same(snmp, "readCommunity", d->rc) && same(snmp, "writeCommunity", d->wc)
                      && same(snmp, "userName", "") && same(snmp, "authPwd", "") && same(snmp, "encryptPwd", "")));
    pthread_mutex_unlock(&mx);
    return ok;
}

typedef struct { char *json; int is_get; } job;
static void *run(void *arg)
{
    job *j = arg;
    const char *devices = field(j->json, "deviceInfo"), *ops = field(j->json, "operations"), *dv, *op;
    char *session = fstr(j->json, "sessionIdentifier");
    for (int i = 0; (dv = item(devices, i)); i++) {
        char *ip = fstr(dv, "ipAddr");
        int creds = ip && holds(ip, field(dv, "credentials"));
        for (int k = 0; ip && (op = item(ops, k)); k++) {
            pthread_mutex_lock(&mx);
            cb_t cb = j->is_get ? get_cb : set_cb;
            pthread_mutex_unlock(&mx);
            if (creds) answer(session, ip, op, j->is_get, cb);
            else if (cb) {
                buf b = {0};
                char *action = fstr(op, "actionName");
                puts_(&b, "{\"sessionIdentifier\":"); putj(&b, session);
                puts_(&b, ",\"ipAddress\":"); putj(&b, ip);
                puts_(&b, ",\"actionName\":"); putj(&b, action);
                puts_(&b, j->is_get ? ",\"actionType\":\"get\"" : ",\"actionType\":\"set\"");
                puts_(&b, ",\"actionStatus\":\"failed\",\"resultData\":[");
                param(&b, "Description", "Error : Bad Credentials", "Error : Bad Credentials");
                puts_(&b, "],\"messageType\":\"result\",\"messageStatus\":\"\",\"progressPercentage\":\"100\"}");
                cb(b.s);
                free(b.s); free(action);
            }
        }
        free(ip);
    }
    free(session); free(j->json); free(j);
    return NULL;
}
static int start(const char *json, int is_get)
{
    pthread_t t;
    job *j = malloc(sizeof *j);
    if (!json) { free(j); return 0; }
    j->json = strdup(json); /* the caller frees its buffer on return */
    j->is_get = is_get;
    if (pthread_create(&t, NULL, run, j)) { free(j->json); free(j); return 0; }
    pthread_detach(t);
    return 1;
}

int API_InitializeDeviceConfiguration(cb_t get, cb_t set)
{
    pthread_mutex_lock(&mx);
    get_cb = get; set_cb = set;
    pthread_mutex_unlock(&mx);
    return get && set;
}
void API_GetDeviceConfigutationTasks(const char *json) { start(json, 1); }
int API_SetDeviceConfigurationTasks(const char *json) { return start(json, 0); }
void API_StopDeviceConfiguration(void)
{
    pthread_mutex_lock(&mx);
    get_cb = set_cb = NULL;
    pthread_mutex_unlock(&mx);
}
void API_CancelDeviceConfigurationTask(const char *session)
{
    if (!session) return;
    pthread_mutex_lock(&mx);
    free(cancelled[ncancel % 16]);
    cancelled[ncancel++ % 16] = strdup(session);
    pthread_mutex_unlock(&mx);
}
