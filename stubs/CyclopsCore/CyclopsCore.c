/* Stand-in for the Cyclops native core (Cyclops.Core.dll): plain CPU versions of its pipelines,
   brute-force ray casting against every visible triangle; no GPU, no acceleration structure. */
#define _POSIX_C_SOURCE 200809L
#include <math.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define PI 3.14159265358979323846

typedef struct { float x, y, z; } V3;
typedef struct { float elMin, elMax; int32_t count, cumulative; } Ring;
typedef struct { float elMin, elMax, azMin, azMax; V3 dir; float area; } Cell;
typedef struct { float diffLum, diffRad, dirLum, dirRad, totLum, totRad; } Lum;
typedef struct { float a, b, c, d, e; } SkyCo;
typedef struct { float diffuse, direct; } Eff;
typedef struct { float v[26]; } Weather; /* EPW columns 6..31 */
enum { DEW_POINT = 1, ETR_HORIZONTAL = 4, ETR_NORMAL = 5, GLOBAL_RAD = 7, DIRECT_RAD = 8, DIFFUSE_RAD = 9,
       GLOBAL_ILL = 10, DIRECT_ILL = 11, DIFFUSE_ILL = 12 };
enum { OBSTRUCTION = 0, TARGET = 1 };

typedef struct
{
    void *links; uint32_t linkCount;
    void *cumulativeLinkCountPerNode, *nodes; uint32_t nodeCount; int32_t startNode; float maxDepth;
    void *destinationNodes; uint32_t destinationNodeCount; uint8_t reorderDestinationNodes, closedPath;
    Ring *rings; uint32_t ringCount;
    Cell *cells; uint32_t cellCount;
    float *shadingFactors, *groundShadingFactors; uint32_t maskCount, maskCellCount;
    int32_t distributionModel, components; uint8_t traditionalOvercast;
    Lum *skies, *grounds; uint32_t skyCount, skyCellCount; float groundReflectance;
    V3 *sun; uint32_t sunCount;
    V3 *vectors; uint32_t vectorCount;
    V3 *points; uint32_t pointCount;
    SkyCo *coefficients; uint32_t coefficientCount;
    int32_t efficacyModel; Eff *efficacies; uint32_t efficacyCount;
    Weather *weather; uint32_t weatherCount;
    float lowerThreshold, upperThreshold, longitude, latitude, northAngle, timeSpan, timezone;
    int32_t transHitMax, visibilityMask, skyType;
    float cutOffMin, cutOffMax; int32_t radialResolution;
    int32_t samples, samplingMaxDepth, rouletteDepth; float rouletteThreshold;
} Environment;

typedef struct { char *name; int transparent; } Material;
typedef struct { V3 *v; int32_t *tri; int triCount; char *material; } Mesh;
typedef struct { char *guid, *name; int mask, type, instanceCount, meshCount; float *xf; Mesh *meshes; float *hours; int *stamp; } Group;
typedef struct { char *id; Group **groups; int groupCount; Material *materials; int materialCount; Group *last; } Scene;
typedef struct { V3 o, e1, e2; Group *group; int mesh; } Tri;

static Environment *env;
static Scene **scenes, *active;
static int sceneCount;
static V3 *points, *normals;
static int pointCount;
static int32_t *days;
static float *hours;
static int dateCount;
static Tri *tris;
static int triCount;
static long long rays, lastRays;
static double lastMs;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static __thread char message[512];
static __thread int messageLength;

/* CIE general sky gradation/indicatrix coefficients a..e, indexed by SkyType (S01 = 1). */
static const SkyCo cie[16] = {
    {0}, {4, -0.7f, 0, -1, 0}, {4, -0.7f, 2, -1.5f, 0.15f}, {1.1f, -0.8f, 0, -1, 0}, {1.1f, -0.8f, 2, -1.5f, 0.15f},
    {0, -1, 0, -1, 0}, {0, -1, 2, -1.5f, 0.15f}, {0, -1, 5, -2.5f, 0.3f}, {0, -1, 10, -3, 0.45f},
    {-1, -0.55f, 2, -1.5f, 0.15f}, {-1, -0.55f, 5, -2.5f, 0.3f}, {-1, -0.55f, 10, -3, 0.45f},
    {-1, -0.32f, 10, -3, 0.45f}, {-1, -0.32f, 16, -3, 0.3f}, {-1, -0.15f, 16, -3, 0.3f}, {-1, -0.15f, 24, -2.8f, 0.15f}};

/* Perez et al. (1990) all-weather luminous efficacy: a, b, c, d per clearness bin, diffuse then direct. */
static const float perezDiffuse[8][4] = {
    {97.24f, -0.46f, 12.00f, -8.91f}, {107.22f, 1.15f, 0.59f, -3.95f}, {104.97f, 2.96f, -5.53f, -8.77f},
    {102.39f, 5.59f, -13.95f, -13.90f}, {100.71f, 5.94f, -22.75f, -23.74f}, {106.42f, 3.83f, -36.15f, -28.83f},
    {141.88f, 1.90f, -53.24f, -14.03f}, {152.23f, 0.35f, -45.27f, -7.98f}};
static const float perezDirect[8][4] = {
    {57.20f, -4.55f, -2.98f, 117.12f}, {98.99f, -3.46f, -1.21f, 12.38f}, {109.83f, -4.90f, -1.71f, -8.81f},
    {110.34f, -5.84f, -1.99f, -4.56f}, {106.36f, -3.97f, -1.75f, -6.16f}, {107.19f, -1.25f, -1.51f, -26.73f},
    {105.75f, 0.77f, -1.26f, -34.44f}, {101.18f, 1.58f, -1.10f, -8.29f}};

static int fail(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(message, sizeof message, format, args);
    va_end(args);
    messageLength = (int)strlen(message);
    return 1;
}

static char *copy(const char *s)
{
    size_t n = strlen(s) + 1;
    return memcpy(malloc(n), s, n);
}

static void *copyArray(const void *p, size_t size)
{
    void *q = malloc(size ? size : 1);
    if (size) memcpy(q, p, size);
    return q;
}

static V3 v3(double x, double y, double z) { V3 r = {(float)x, (float)y, (float)z}; return r; }
static V3 add(V3 a, V3 b, float s) { return v3(a.x + b.x * s, a.y + b.y * s, a.z + b.z * s); }
static V3 sub(V3 a, V3 b) { return v3(a.x - b.x, a.y - b.y, a.z - b.z); }
static float dot(V3 a, V3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
static V3 cross(V3 a, V3 b) { return v3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
static Lum lum(double dl, double dr, double sl, double sr)
{
    Lum r = {(float)dl, (float)dr, (float)sl, (float)sr, (float)(dl + sl), (float)(dr + sr)};
    return r;
}

/* ---- Scenes ---- */

static Scene *findScene(const char *id)
{
    for (int i = 0; i < sceneCount; i++)
        if (!strcmp(scenes[i]->id, id)) return scenes[i];
    return NULL;
}

static void freeGroup(Group *g)
{
    for (int i = 0; i < g->meshCount; i++)
    {
        free(g->meshes[i].v);
        free(g->meshes[i].tri);
        free(g->meshes[i].material);
    }
    free(g->guid), free(g->name), free(g->xf), free(g->meshes), free(g->hours), free(g->stamp), free(g);
}

static void removeGroup(Scene *s, int i)
{
    if (s->last == s->groups[i]) s->last = NULL;
    freeGroup(s->groups[i]);
    memmove(s->groups + i, s->groups + i + 1, (size_t)(s->groupCount - i - 1) * sizeof *s->groups);
    s->groupCount--;
}

static void freeScene(Scene *s)
{
    while (s->groupCount) removeGroup(s, s->groupCount - 1);
    for (int i = 0; i < s->materialCount; i++) free(s->materials[i].name);
    free(s->groups), free(s->materials), free(s->id), free(s);
}

static int transparent(const char *material)
{
    for (int i = 0; i < active->materialCount; i++)
        if (!strcmp(active->materials[i].name, material)) return active->materials[i].transparent;
    return 0;
}

/* The i-th obstruction group of the active scene, in insertion order. */
static Group *obstruction(int i)
{
    for (int k = 0; active && k < active->groupCount; k++)
        if (active->groups[k]->type == OBSTRUCTION && i-- == 0) return active->groups[k];
    return NULL;
}

/* World-space triangles of every visible, non-transparent mesh instance in the active scene. */
static int build(void)
{
    int capacity = 0;
    triCount = 0;
    if (!active) return fail("No scene is active.");
    for (int k = 0; k < active->groupCount; k++)
    {
        Group *g = active->groups[k];
        if (!(g->mask & env->visibilityMask)) continue;
        for (int n = 0; n < g->instanceCount; n++)
        {
            const float *m = g->xf + 12 * n;
            for (int i = 0; i < g->meshCount; i++)
            {
                Mesh *mesh = &g->meshes[i];
                if (!mesh->v || transparent(mesh->material)) continue;
                for (int t = 0; t < mesh->triCount; t++)
                {
                    V3 p[3];
                    for (int j = 0; j < 3; j++)
                    {
                        V3 v = mesh->v[mesh->tri[3 * t + j]];
                        p[j] = v3(m[0] * v.x + m[1] * v.y + m[2] * v.z + m[3], m[4] * v.x + m[5] * v.y + m[6] * v.z + m[7],
                                  m[8] * v.x + m[9] * v.y + m[10] * v.z + m[11]);
                    }
                    if (triCount == capacity) tris = realloc(tris, (size_t)(capacity = capacity ? 2 * capacity : 256) * sizeof *tris);
                    Tri tri = {p[0], sub(p[1], p[0]), sub(p[2], p[0]), g, i};
                    tris[triCount++] = tri;
                }
            }
        }
    }
    return 0;
}

/* Distance along d to the triangle (Moller-Trumbore), or -1. */
static float hit(const Tri *t, V3 o, V3 d)
{
    V3 p = cross(d, t->e2), s = sub(o, t->o), q;
    float det = dot(t->e1, p), u, v, dist;
    if (fabsf(det) < 1e-12f) return -1;
    u = dot(s, p) / det;
    if (u < -1e-5f || u > 1 + 1e-5f) return -1;
    q = cross(s, t->e1);
    v = dot(d, q) / det;
    if (v < -1e-5f || u + v > 1 + 1e-5f) return -1;
    dist = dot(t->e2, q) / det;
    return dist > 1e-5f ? dist : -1;
}

static int blocked(V3 o, V3 d)
{
    rays++;
    for (int i = 0; i < triCount; i++)
        if (hit(&tris[i], o, d) > 0) return 1;
    return 0;
}

/* ---- Hemisphere ---- */

static int hemisphere(void)
{
    Ring *last;
    if (!env->ringCount || !env->cellCount) return fail("No hemisphere is set.");
    last = &env->rings[env->ringCount - 1];
    if ((uint32_t)(last->cumulative + last->count) != env->cellCount)
        return fail("The hemisphere rings describe %d cells, but %u cells are set.", last->cumulative + last->count, env->cellCount);
    return 0;
}

/* Cell containing direction d (d.z > 0). Cells start at +Y and run counter-clockwise. */
static int cellOf(V3 d)
{
    double el = asin(fmin(1, d.z)), az = fmod(atan2(d.y, d.x) - PI / 2 + 4 * PI, 2 * PI);
    for (uint32_t r = 0; r < env->ringCount; r++)
    {
        Ring *g = &env->rings[r];
        if (el >= g->elMax && r + 1 < env->ringCount) continue;
        int j = (int)(az / (2 * PI / g->count));
        return g->cumulative + (j < g->count ? j : g->count - 1);
    }
    return -1;
}

/* Projected solid angle of a cell: integral of sin(elevation) over it. */
static double projected(const Cell *c)
{
    double s0 = sin(c->elMin), s1 = sin(c->elMax);
    return (c->azMax - c->azMin) * (s1 * s1 - s0 * s0) / 2;
}

static int subdivide(void **o)
{
    Cell *out = o[0];
    if (!env->ringCount) return fail("No hemisphere rings are set.");
    for (uint32_t r = 0; r < env->ringCount; r++)
    {
        Ring *g = &env->rings[r];
        double step = 2 * PI / g->count, mid = (g->elMin + g->elMax) / 2;
        if (g->count < 1) return fail("Hemisphere ring %u has no cells.", r);
        for (int j = 0; j < g->count; j++)
        {
            double a = PI / 2 + (j + 0.5) * step;
            Cell c = {g->elMin, g->elMax, (float)(j * step), (float)((j + 1) * step),
                      g->count == 1 ? v3(0, 0, 1) : v3(cos(mid) * cos(a), cos(mid) * sin(a), sin(mid)),
                      (float)(step * (sin(g->elMax) - sin(g->elMin)))};
            out[g->cumulative + j] = c;
        }
    }
    return 0;
}

/* ---- Sun and sky ---- */

static int sunDirections(void **o)
{
    V3 *out = o[0];
    double lat = env->latitude * PI / 180, ca = cos(env->northAngle), sa = sin(env->northAngle);
    for (int i = 0; i < dateCount; i++)
    {
        double g = 2 * PI / 365 * (days[i] - 1 + (hours[i] - 12) / 24);
        double eot = 229.18 * (0.000075 + 0.001868 * cos(g) - 0.032077 * sin(g) - 0.014615 * cos(2 * g) - 0.040849 * sin(2 * g));
        double decl = 0.006918 - 0.399912 * cos(g) + 0.070257 * sin(g) - 0.006758 * cos(2 * g) + 0.000907 * sin(2 * g)
                    - 0.002697 * cos(3 * g) + 0.00148 * sin(3 * g);
        double ha = ((60 * hours[i] + eot + 4 * env->longitude - 60 * env->timezone) / 4 - 180) * PI / 180;
        double sinH = sin(lat) * sin(decl) + cos(lat) * cos(decl) * cos(ha), cosH = sqrt(fmax(0, 1 - sinH * sinH));
        double az = atan2(sin(ha), cos(ha) * sin(lat) - tan(decl) * cos(lat)) + PI;
        double x = cosH * sin(az), y = cosH * cos(az);
        out[i] = v3(x * ca - y * sa, x * sa + y * ca, sinH);
    }
    return 0;
}

static double extraterrestrial(int day) { return 1367 * (1 + 0.033 * cos(2 * PI * day / 365)); }
static double airMass(double zenith) { return 1 / (cos(zenith) + 0.15 * pow(93.885 - zenith * 180 / PI, -1.253)); }

static int clearnessBin(double diffuse, double direct, double zenith)
{
    static const double edges[7] = {1.065, 1.23, 1.5, 1.95, 2.8, 4.5, 6.2};
    double z3 = 1.041 * zenith * zenith * zenith, eps = ((diffuse + direct) / diffuse + z3) / (1 + z3);
    int b = 0;
    while (b < 7 && eps >= edges[b]) b++;
    return b;
}

static Eff allWeatherEfficacy(const Weather *w, V3 sun, int day)
{
    double diffuse = w->v[DIFFUSE_RAD], direct = w->v[DIRECT_RAD], z, delta, water;
    Eff e = {179, 179};
    int b;
    if (sun.z <= 0 || diffuse <= 0) return e;
    z = acos(sun.z);
    b = clearnessBin(diffuse, direct, z);
    delta = diffuse * airMass(z) / extraterrestrial(day);
    water = exp(0.07 * w->v[DEW_POINT] - 0.075);
    e.diffuse = (float)fmax(0, perezDiffuse[b][0] + perezDiffuse[b][1] * water + perezDiffuse[b][2] * sun.z + perezDiffuse[b][3] * log(delta));
    e.direct = (float)fmax(0, perezDirect[b][0] + perezDirect[b][1] * water + perezDirect[b][2] * exp(5.73 * z - 5) + perezDirect[b][3] * delta);
    return e;
}

static Eff efficacy(const Weather *w, V3 sun, int day)
{
    Eff e = {179, 179};
    if (env->efficacyModel == 0) return allWeatherEfficacy(w, sun, day);
    if (w->v[DIFFUSE_RAD] > 0) e.diffuse = w->v[DIFFUSE_ILL] / w->v[DIFFUSE_RAD];
    if (w->v[DIRECT_RAD] > 0) e.direct = w->v[DIRECT_ILL] / w->v[DIRECT_RAD];
    return e;
}

static int skyCoefficients(void **o)
{
    static const int types[8] = {1, 3, 5, 7, 9, 11, 12, 13};
    SkyCo *out = o[0];
    Eff *eff = o[1];
    if (env->weatherCount != env->sunCount || (int)env->weatherCount != dateCount)
        return fail("SkyCoefficientsAnalysis: %u weather measurements, %u sun directions and %d date times do not match.",
                    env->weatherCount, env->sunCount, dateCount);
    if (env->efficacyModel != 0 && env->efficacyModel != 1) return fail("Unknown luminous efficacy model %d.", env->efficacyModel);
    for (uint32_t i = 0; i < env->weatherCount; i++)
    {
        const Weather *w = &env->weather[i];
        V3 s = env->sun[i];
        int type = 1;
        if (s.z > 0 && w->v[DIFFUSE_RAD] > 0) type = types[clearnessBin(w->v[DIFFUSE_RAD], w->v[DIRECT_RAD], acos(s.z))];
        out[i] = cie[type];
        eff[i] = efficacy(w, s, days[i]);
    }
    return 0;
}

static int skyDescriptors(void **o)
{
    static const float sunShare[3] = {0.2f, 0.5f, 1}, diffuseShare[3] = {0.25f, 0.2f, 0.1f};
    Weather *out = o[0];
    Eff *eff = o[1];
    int type = env->skyType, group = (type - 1) / 5;
    if (type < 1 || type > 15) return fail("Sky type %d has no CIE sky descriptors.", type);
    if ((int)env->sunCount != dateCount) return fail("CIESkyDescriptorsAnalysis: %u sun directions and %d date times do not match.", env->sunCount, dateCount);
    for (uint32_t i = 0; i < env->sunCount; i++)
    {
        V3 s = env->sun[i];
        double i0 = extraterrestrial(days[i]), direct = 0, diffuse = 0;
        memset(&out[i], 0, sizeof *out);
        if (s.z > 0)
        {
            direct = (cie[type].c == 0 ? 0 : sunShare[group]) * i0 * pow(0.7, pow(airMass(acos(s.z)), 0.678));
            diffuse = diffuseShare[group] * i0 * s.z;
            out[i].v[ETR_HORIZONTAL] = (float)(i0 * s.z);
            out[i].v[ETR_NORMAL] = (float)i0;
        }
        out[i].v[DIRECT_RAD] = (float)direct;
        out[i].v[DIFFUSE_RAD] = (float)diffuse;
        out[i].v[GLOBAL_RAD] = (float)(diffuse + direct * fmax(0, s.z));
        eff[i] = allWeatherEfficacy(&out[i], s, days[i]);
        out[i].v[DIRECT_ILL] = (float)(direct * eff[i].direct);
        out[i].v[DIFFUSE_ILL] = (float)(diffuse * eff[i].diffuse);
        out[i].v[GLOBAL_ILL] = (float)(out[i].v[DIFFUSE_ILL] + out[i].v[DIRECT_ILL] * fmax(0, s.z));
    }
    return 0;
}

/* CIE general sky relative luminance of direction d for the sun s. */
static double relativeLuminance(V3 d, V3 s, const SkyCo *k)
{
    double chi, cosChi;
    if (env->traditionalOvercast) return (1 + 2 * d.z) / 3;
    cosChi = fmax(-1, fmin(1, dot(d, s)));
    chi = acos(cosChi);
    return fmax(0, (1 + k->a * exp(k->b / d.z)) * (1 + k->c * (exp(k->d * chi) - exp(k->d * PI / 2)) + k->e * cosChi * cosChi));
}

/* Mean of n cells taken every stride cells: the skies' equal time steps weigh alike. */
static Lum average(const Lum *l, uint32_t n, uint32_t stride)
{
    double dl = 0, dr = 0, sl = 0, sr = 0;
    for (uint32_t i = 0; i < n; i++, l += stride) dl += l->diffLum, dr += l->diffRad, sl += l->dirLum, sr += l->dirRad;
    return lum(dl / n, dr / n, sl / n, sr / n);
}

static int skyLuminance(void **o)
{
    Lum *out = o[0], *ground = o[1], *mean = o[2], *meanGround = o[3];
    uint32_t n = env->weatherCount, c, cells = env->cellCount;
    double rho = env->groundReflectance;
    if (n != env->sunCount || n != env->coefficientCount || n != env->efficacyCount)
        return fail("SkyLuminanceAnalysis: %u weather measurements, %u sun directions, %u sky coefficients and %u efficacies do not match.",
                    n, env->sunCount, env->coefficientCount, env->efficacyCount);
    if (!n) return fail("No weather measurements are set.");
    if (env->distributionModel != 0) return fail("Unknown luminance distribution model %d.", env->distributionModel);
    if (env->components != 0) return fail("Unknown luminance components %d.", env->components);
    if (hemisphere()) return 1;
    for (uint32_t i = 0; i < n; i++)
    {
        Lum *row = out + (size_t)i * cells;
        V3 s = env->sun[i];
        Eff e = env->efficacies[i];
        double diffuse = fmax(0, env->weather[i].v[DIFFUSE_RAD]), direct = fmax(0, env->weather[i].v[DIRECT_RAD]);
        double horizontal = 0, height = fmax(0, s.z);
        for (c = 0; c < cells; c++)
        {
            double l = relativeLuminance(env->cells[c].dir, s, &env->coefficients[i]);
            row[c].diffRad = (float)l;
            horizontal += l * projected(&env->cells[c]);
        }
        for (c = 0; c < cells; c++)
        {
            double r = horizontal > 0 ? row[c].diffRad * diffuse / horizontal : 0;
            row[c] = lum(r * e.diffuse, r, 0, 0);
        }
        if (s.z > 0 && direct > 0) /* the sun's cell, so that an open horizontal point gets DNI sin(h) */
        {
            int sc = cellOf(s);
            double r = direct * s.z / projected(&env->cells[sc]);
            row[sc] = lum(row[sc].diffLum, row[sc].diffRad, r * e.direct, r);
        }
        ground[i] = lum(rho * diffuse / PI * e.diffuse, rho * diffuse / PI, rho * direct * height / PI * e.direct, rho * direct * height / PI);
    }
    for (c = 0; mean && c < cells; c++) mean[c] = average(out + c, n, cells);
    if (meanGround) meanGround[0] = average(ground, n, 1);
    return 0;
}

/* ---- Ray casting ---- */

static int needPoints(void)
{
    if (pointCount < 1) return fail("No analysis points are set.");
    return build();
}

/* Each sky cell and its mirror image below the horizon are sampled on an m x m grid, about samples^2 rays in all;
   an unobstructed ray adds its cosine-weighted solid angle to the cell or to the ground factor. */
static int shadingMask(void **o)
{
    float *factors = o[0], *ground = o[1];
    int cells = (int)env->cellCount, m;
    if (env->samples < 1) return fail("Samples must be at least 1.");
    if (hemisphere() || needPoints()) return 1;
    m = (int)fmax(1, round(env->samples / sqrt(2.0 * cells)));
    for (int p = 0; p < pointCount; p++)
    {
        V3 n = normals[p], origin = add(points[p], n, 1e-4f);
        ground[p] = 0;
        for (int c = 0; c < cells; c++)
        {
            const Cell *cell = &env->cells[c];
            double dEl = (cell->elMax - cell->elMin) / m, dAz = (cell->azMax - cell->azMin) / m;
            float *factor = &factors[(size_t)p * cells + c];
            *factor = 0;
            for (int i = 0; i < m * m; i++)
            {
                double el = cell->elMin + (i / m + 0.5) * dEl, az = PI / 2 + cell->azMin + (i % m + 0.5) * dAz;
                for (int below = 0; below < 2; below++)
                {
                    V3 d = v3(cos(el) * cos(az), cos(el) * sin(az), below ? -sin(el) : sin(el));
                    double w = dot(n, d) * cos(el) * dEl * dAz;
                    if (w <= 0 || blocked(origin, d)) continue;
                    if (below)
                        ground[p] += (float)w;
                    else
                        *factor += (float)w;
                }
            }
        }
    }
    return 0;
}

static int sunlightHours(void **o)
{
    float *out = o[0];
    if (needPoints()) return 1;
    for (int p = 0; p < pointCount; p++)
    {
        V3 origin = add(points[p], normals[p], 1e-4f);
        out[p] = 0;
        for (uint32_t s = 0; s < env->sunCount; s++)
            if (dot(normals[p], env->sun[s]) > 0 && !blocked(origin, env->sun[s])) out[p] += env->timeSpan;
    }
    return 0;
}

/* Each obstruction mesh met before the first target hit gets the time step, once per ray. */
static int sunlightObstruction(void **o)
{
    int ray = 0;
    Group *g;
    (void)o;
    if (needPoints()) return 1;
    for (int k = 0; (g = obstruction(k)); k++)
        for (int m = 0; m < g->meshCount; m++) g->hours[m] = 0, g->stamp[m] = 0;
    for (int p = 0; p < pointCount; p++)
    {
        V3 origin = add(points[p], normals[p], 1e-4f);
        for (uint32_t s = 0; s < env->sunCount; s++)
        {
            V3 d = env->sun[s];
            float target = INFINITY, t;
            if (dot(normals[p], d) <= 0) continue;
            ray++, rays++;
            for (int i = 0; i < triCount; i++)
                if (tris[i].group->type == TARGET && (t = hit(&tris[i], origin, d)) > 0 && t < target) target = t;
            for (int i = 0; i < triCount; i++)
            {
                Tri *tri = &tris[i];
                if (tri->group->type != OBSTRUCTION || tri->group->stamp[tri->mesh] == ray) continue;
                if ((t = hit(tri, origin, d)) > 0 && t < target)
                {
                    tri->group->stamp[tri->mesh] = ray;
                    tri->group->hours[tri->mesh] += env->timeSpan;
                }
            }
        }
    }
    return 0;
}

/* ---- Shading masks x skies ---- */

static int masks(int skies)
{
    if (!env->maskCount || !env->maskCellCount) return fail("No shading masks are set.");
    if (skies && !env->skyCount) return fail("No skies are set.");
    if (skies && env->skyCellCount != env->maskCellCount)
        return fail("The skies have %u cells, but the shading masks have %u.", env->skyCellCount, env->maskCellCount);
    return 0;
}

static int dfMasks(int skies)
{
    if (masks(skies)) return 1;
    if (env->cellCount != env->maskCellCount)
        return fail("The hemisphere has %u cells, but the shading masks have %u.", env->cellCount, env->maskCellCount);
    return 0;
}

/* Illuminance (lux) or irradiance (W/m2) that mask m receives from sky k. */
static double received(uint32_t m, uint32_t k, int luminance)
{
    uint32_t cells = env->maskCellCount;
    const float *sf = env->shadingFactors + (size_t)m * cells;
    const Lum *sky = env->skies + (size_t)k * cells, *g = &env->grounds[k];
    double e = env->groundShadingFactors[m] * (luminance ? g->totLum : g->totRad);
    for (uint32_t c = 0; c < cells; c++) e += sf[c] * (luminance ? sky[c].totLum : sky[c].totRad);
    return e;
}

static int pointInTime(void **o, int luminance)
{
    double *out = o[0];
    if (masks(1)) return 1;
    for (uint32_t m = 0; m < env->maskCount; m++) out[m] = received(m, 0, luminance);
    return 0;
}

static int illuminance(void **o) { return pointInTime(o, 1); }
static int irradiance(void **o) { return pointInTime(o, 0); }

static int cumulativeRadiation(void **o)
{
    double *total = o[0], *average = o[1];
    if (masks(1)) return 1;
    for (uint32_t m = 0; m < env->maskCount; m++)
    {
        average[m] = received(m, 0, 0);
        total[m] = average[m] * env->timeSpan / 1000;
    }
    return 0;
}

static int daylightMetrics(void **o)
{
    float *mean = o[0], *low = o[1], *high = o[2];
    if (masks(1)) return 1;
    for (uint32_t m = 0; m < env->maskCount; m++)
    {
        double sum = 0, lo = INFINITY, hi = -INFINITY;
        for (uint32_t k = 0; k < env->skyCount; k++)
        {
            double e = received(m, k, 1);
            sum += e, lo = fmin(lo, e), hi = fmax(hi, e);
        }
        mean[m] = (float)(sum / env->skyCount), low[m] = (float)lo, high[m] = (float)hi;
    }
    return 0;
}

static int daylightAutonomy(void **o)
{
    double *da = o[0], *cda = o[1], threshold = env->lowerThreshold;
    if (masks(1)) return 1;
    for (uint32_t m = 0; m < env->maskCount; m++)
    {
        double above = 0, credit = 0;
        for (uint32_t k = 0; k < env->skyCount; k++)
        {
            double e = received(m, k, 1);
            above += e >= threshold;
            credit += threshold > 0 ? fmin(1, e / threshold) : 1;
        }
        da[m] = 100 * above / env->skyCount, cda[m] = 100 * credit / env->skyCount;
    }
    return 0;
}

static int usefulDaylight(void **o)
{
    double *within = o[0], *below = o[1], *above = o[2];
    if (masks(1)) return 1;
    for (uint32_t m = 0; m < env->maskCount; m++)
    {
        double in = 0, lo = 0, hi = 0;
        for (uint32_t k = 0; k < env->skyCount; k++)
        {
            double e = received(m, k, 1);
            if (e < env->lowerThreshold) lo++;
            else if (e > env->upperThreshold) hi++;
            else in++;
        }
        within[m] = 100 * in / env->skyCount, below[m] = 100 * lo / env->skyCount, above[m] = 100 * hi / env->skyCount;
    }
    return 0;
}

/* Relative luminance at height z of the fixed skies: S01 CIE overcast, S05 uniform, S16 traditional overcast. */
static double fixedLuminance(int type, double z)
{
    return type == 16 ? (1 + 2 * z) / 3 : type == 1 ? 1 + 4 * exp(-0.7 / z) : 1;
}

static int fixedDaylightFactor(void **o, int withGround)
{
    double *out = o[0], horizontal = 0, groundLum;
    uint32_t cells = env->cellCount;
    int type = env->skyType;
    if (type != 1 && type != 5 && type != 16) return fail("Sky type %d has no fixed luminance.", type);
    if (dfMasks(0)) return 1;
    for (uint32_t c = 0; c < cells; c++) horizontal += fixedLuminance(type, env->cells[c].dir.z) * projected(&env->cells[c]);
    groundLum = withGround ? env->groundReflectance * horizontal / PI : 0;
    for (uint32_t m = 0; m < env->maskCount; m++)
    {
        const float *sf = env->shadingFactors + (size_t)m * cells;
        double e = env->groundShadingFactors[m] * groundLum;
        for (uint32_t c = 0; c < cells; c++) e += sf[c] * fixedLuminance(type, env->cells[c].dir.z);
        out[m] = horizontal > 0 ? e / horizontal : 0;
    }
    return 0;
}

static int daylightFactorFixed(void **o) { return fixedDaylightFactor(o, 1); }
static int skyComponent(void **o) { return fixedDaylightFactor(o, 0); }

static int daylightFactorSky(void **o)
{
    double *out = o[0], horizontal = 0;
    if (dfMasks(1)) return 1;
    for (uint32_t c = 0; c < env->cellCount; c++) horizontal += env->skies[c].totLum * projected(&env->cells[c]);
    for (uint32_t m = 0; m < env->maskCount; m++) out[m] = horizontal > 0 ? received(m, 0, 1) / horizontal : 0;
    return 0;
}

static const struct { const char *name; int outputs; int (*run)(void **); } pipelines[] = {
    {"SunDirectionAnalysis", 1, sunDirections}, {"HemisphereSubdivisionAnalysis", 1, subdivide},
    {"ShadingMaskAnalysis", 2, shadingMask}, {"SunlightHourAnalysis", 1, sunlightHours},
    {"SunlightObstructionAnalysis", 0, sunlightObstruction}, {"SkyCoefficientsAnalysis", 2, skyCoefficients},
    {"CIESkyDescriptorsAnalysis", 2, skyDescriptors}, {"SkyLuminanceAnalysis", 2, skyLuminance},
    {"CumulativeRadiationAnalysis", 2, cumulativeRadiation}, {"PointInTimeIrradianceAnalysis", 1, irradiance},
    {"PointInTimeIlluminanceAnalysis", 1, illuminance}, {"DaylightMetricsAnalysis", 3, daylightMetrics},
    {"DaylightAutonomyAnalysis", 2, daylightAutonomy}, {"UsefulDaylightIlluminanceAnalysis", 3, usefulDaylight},
    {"DaylightFactorFixedLuminanceAnalysis", 1, daylightFactorFixed}, {"DaylightFactorSkyInstanceAnalysis", 1, daylightFactorSky},
    {"DaylightFactorAnalysis", 1, skyComponent}};

static int findPipeline(const char *name)
{
    for (int i = 0; i < (int)(sizeof pipelines / sizeof *pipelines); i++)
        if (!strcmp(pipelines[i].name, name)) return i;
    return -1;
}

/* ---- Exports ---- */

int32_t CoreLoad(Environment *environment)
{
    env = environment;
    return 0;
}

void CoreDispose(void)
{
    while (sceneCount) freeScene(scenes[--sceneCount]);
    free(scenes), free(points), free(normals), free(days), free(hours), free(tris);
    scenes = NULL, active = NULL, points = normals = NULL, days = NULL, hours = NULL, tris = NULL;
    pointCount = dateCount = triCount = 0;
    env = NULL;
}

int32_t CoreGetErrorMessageSize(void) { return messageLength; }

int32_t CoreGetErrorMessage(uint8_t *buffer)
{
    memcpy(buffer, message, (size_t)messageLength);
    return 0;
}

int32_t CoreActivateScene(const char *id, const char *name)
{
    Scene *s = findScene(id);
    (void)name;
    if (!s)
    {
        s = calloc(1, sizeof *s);
        s->id = copy(id);
        scenes = realloc(scenes, (size_t)(sceneCount + 1) * sizeof *scenes);
        scenes[sceneCount++] = s;
    }
    active = s;
    return 0;
}

int32_t CoreRemoveScene(const char *id)
{
    for (int i = 0; i < sceneCount; i++)
        if (!strcmp(scenes[i]->id, id))
        {
            if (active == scenes[i]) active = NULL;
            freeScene(scenes[i]);
            memmove(scenes + i, scenes + i + 1, (size_t)(sceneCount - i - 1) * sizeof *scenes);
            sceneCount--;
            return 0;
        }
    return fail("Scene %s does not exist.", id);
}

int32_t CoreSceneIsValid(const char *pipeline, const char *id)
{
    if (findPipeline(pipeline) < 0) return fail("Unknown pipeline \"%s\".", pipeline);
    if (!findScene(id)) return fail("Scene %s does not exist.", id);
    return 0;
}

int32_t CoreSetAnalysisPoints(const V3 *position, const V3 *normal, int32_t count)
{
    if (count < 0) return fail("Negative analysis point count %d.", count);
    free(points), free(normals);
    points = copyArray(position, (size_t)count * sizeof *points);
    normals = copyArray(normal, (size_t)count * sizeof *normals);
    pointCount = count;
    return 0;
}

int32_t CoreSetDateTimes(const int32_t *year, const int32_t *dayInYear, const float *hour, int32_t count)
{
    (void)year;
    if (count < 0) return fail("Negative date time count %d.", count);
    free(days), free(hours);
    days = copyArray(dayInYear, (size_t)count * sizeof *days);
    hours = copyArray(hour, (size_t)count * sizeof *hours);
    dateCount = count;
    return 0;
}

int32_t CoreRunAnalysis(const char *pipeline, void *o1, void *o2, void *o3, void *o4)
{
    void *o[4] = {o1, o2, o3, o4};
    struct timespec start, end;
    int i = findPipeline(pipeline), error;
    clock_gettime(CLOCK_MONOTONIC, &start);
    rays = 0;
    lastMs = 0, lastRays = 0;
    if (i < 0) return fail("Unknown pipeline \"%s\".", pipeline);
    if (!env) return fail("The core is not loaded.");
    for (int k = 0; k < pipelines[i].outputs; k++)
        if (!o[k]) return fail("%s needs output %d.", pipeline, k + 1);
    error = pipelines[i].run(o);
    clock_gettime(CLOCK_MONOTONIC, &end);
    lastMs = (end.tv_sec - start.tv_sec) * 1e3 + (end.tv_nsec - start.tv_nsec) / 1e6;
    lastRays = rays;
    return error;
}

int32_t CoreGetModelInformation(int32_t *materialCount, int32_t *obstructionCount, int32_t *targetCount)
{
    *materialCount = *obstructionCount = *targetCount = 0;
    if (!active) return fail("No scene is active.");
    *materialCount = active->materialCount;
    for (int i = 0; i < active->groupCount; i++)
        ++*(active->groups[i]->type == OBSTRUCTION ? obstructionCount : targetCount);
    return 0;
}

int32_t CoreGetAnalysisInformation(double *ms, int32_t *size)
{
    *ms = lastMs;
    *size = lastRays > INT32_MAX ? INT32_MAX : (int32_t)lastRays;
    return 0;
}

int32_t CoreGetSunlightObstructionAnalysisResults(float *result, int32_t index)
{
    Group *g = obstruction(index);
    if (!g) return fail("There is no obstruction geometry group %d.", index);
    memcpy(result, g->hours, (size_t)g->meshCount * sizeof *result);
    return 0;
}

int32_t CoreGetObstructionGeometryGroupInfo(int32_t *meshCount, int32_t *nameLength)
{
    Group *g;
    if (!active) return fail("No scene is active.");
    for (int i = 0; (g = obstruction(i)); i++) meshCount[i] = g->meshCount, nameLength[i] = (int32_t)strlen(g->name);
    return 0;
}

int32_t CoreGetObstructionGeometryGroupName(uint8_t *name, int32_t index)
{
    Group *g = obstruction(index);
    if (!g) return fail("There is no obstruction geometry group %d.", index);
    memcpy(name, g->name, strlen(g->name));
    return 0;
}

int32_t CoreAddGeometryGroup(const char *guid, uint8_t *wasAdded, const char *name, int32_t mask, const float *transforms,
                             int32_t instanceCount, int32_t intersectionType, int32_t meshCount)
{
    Group *g = NULL;
    *wasAdded = 0;
    if (!active) return fail("No scene is active.");
    if (intersectionType != OBSTRUCTION && intersectionType != TARGET) return fail("Unknown intersection type %d.", intersectionType);
    if (instanceCount < 1 || meshCount < 0) return fail("Geometry group \"%s\" has %d transforms and %d meshes.", name, instanceCount, meshCount);
    for (int i = 0; i < active->groupCount; i++)
        if (!strcmp(active->groups[i]->guid, guid)) g = active->groups[i];
    if (!g)
    {
        for (int i = 0; i < active->groupCount; i++)
            if (!strcmp(active->groups[i]->name, name)) removeGroup(active, i--);
        g = calloc(1, sizeof *g);
        g->guid = copy(guid);
        g->meshCount = meshCount;
        g->meshes = calloc((size_t)meshCount + 1, sizeof *g->meshes);
        g->hours = calloc((size_t)meshCount + 1, sizeof *g->hours);
        g->stamp = calloc((size_t)meshCount + 1, sizeof *g->stamp);
        active->groups = realloc(active->groups, (size_t)(active->groupCount + 1) * sizeof *active->groups);
        active->groups[active->groupCount++] = active->last = g;
        *wasAdded = 1;
    }
    free(g->name), free(g->xf);
    g->name = copy(name);
    g->xf = copyArray(transforms, (size_t)instanceCount * 12 * sizeof *g->xf);
    g->mask = mask, g->instanceCount = instanceCount, g->type = intersectionType;
    return 0;
}

int32_t CoreAddMesh(const V3 *vertices, const V3 *normals_, int32_t vertexCount, const int32_t *a, const int32_t *b,
                    const int32_t *c, int32_t triangleCount, const char *material, float parameter, int32_t index, int32_t intersectionType)
{
    int error = 0;
    (void)normals_, (void)parameter, (void)intersectionType;
    for (int t = 0; t < triangleCount; t++)
        if (a[t] < 0 || b[t] < 0 || c[t] < 0 || a[t] >= vertexCount || b[t] >= vertexCount || c[t] >= vertexCount)
            return fail("Triangle %d of mesh %d refers to a vertex outside 0..%d.", t, index, vertexCount - 1);
    pthread_mutex_lock(&lock);
    Group *g = active ? active->last : NULL;
    if (!g)
        error = fail("No geometry group is waiting for meshes.");
    else if (index < 0 || index >= g->meshCount)
        error = fail("Mesh index %d is outside geometry group \"%s\" of %d meshes.", index, g->name, g->meshCount);
    else
    {
        Mesh *m = &g->meshes[index];
        free(m->v), free(m->tri), free(m->material);
        m->v = copyArray(vertices, (size_t)vertexCount * sizeof *vertices);
        m->tri = malloc((size_t)triangleCount * 3 * sizeof *m->tri + 1);
        for (int t = 0; t < triangleCount; t++) m->tri[3 * t] = a[t], m->tri[3 * t + 1] = b[t], m->tri[3 * t + 2] = c[t];
        m->triCount = triangleCount;
        m->material = copy(material);
    }
    pthread_mutex_unlock(&lock);
    return error;
}

int32_t CoreRemoveGeometryGroup(const char *name, uint8_t *removed)
{
    *removed = 0;
    if (!active) return fail("No scene is active.");
    for (int i = 0; i < active->groupCount; i++)
        if (!strcmp(active->groups[i]->name, name))
        {
            removeGroup(active, i);
            *removed = 1;
            break;
        }
    return 0;
}

int32_t CoreAddMaterial(const char *name, const float *colours, const float *parameters, int32_t colourCount, int32_t interpolation,
                        int32_t colourSpace, float specularity, float roughness, float refraction, uint8_t transparent,
                        float farCutOff, float emission, float temperature, float emissivity, int32_t materialType)
{
    (void)colours, (void)parameters, (void)specularity, (void)roughness, (void)refraction;
    (void)farCutOff, (void)emission, (void)temperature, (void)emissivity;
    if (!active) return fail("No scene is active.");
    if (colourCount < 0 || interpolation < 0 || interpolation > 4 || colourSpace < 0 || colourSpace > 2 || materialType < 0 || materialType > 5)
        return fail("Material \"%s\" has an unknown colour count, interpolation, colour space or type.", name);
    for (int i = 0; i < active->materialCount; i++)
        if (!strcmp(active->materials[i].name, name))
        {
            active->materials[i].transparent = transparent != 0;
            return 0;
        }
    active->materials = realloc(active->materials, (size_t)(active->materialCount + 1) * sizeof *active->materials);
    active->materials[active->materialCount].name = copy(name);
    active->materials[active->materialCount++].transparent = transparent != 0;
    return 0;
}
