// Stand-in for the Mvx2 native runtime (libMvx2), which can't be had here: frames, graphs, graph nodes,
// runners and mesh data, doing the work that the .NET binding asks for on the data that it is given.
#include <dlfcn.h>
#include <filesystem>
#include <fstream>
#include <map>
#include "Mvx2.h"

// Lets calls through no faster than a rate (frames per second, 0 or less: no limit).
struct Pacer {
    std::chrono::steady_clock::time_point last;
    void wait(float fps) {
        if (fps <= 0) return;
        std::this_thread::sleep_until(last + std::chrono::duration_cast<std::chrono::steady_clock::duration>(std::chrono::duration<double>(1.0 / fps)));
        last = std::chrono::steady_clock::now();
    }
};

// ### Logger ###

struct Logger { FILE* out; };
static Logger s_defaultLogger{stderr};
static std::atomic<Logger*> s_logger{&s_defaultLogger};

void mvxLog(const std::string& message) { fprintf(s_logger.load()->out, "[Mvx2] %s\n", message.c_str()); }

// ### Data layers and frames ###

const char* const layerNames[LAYER_KINDS] = {
    "AUDIO", "VERTEX_POSITIONS", "VERTEX_COLORS", "VERTEX_NORMALS", "VERTEX_UVS", "VERTEX_INDICES", "CAMERA_PARAMS",
    "TRANSFORM", "SEGMENT_INFO", "BYTEARRAY", "DEPTHMAP_TEXTURE", "IR_TEXTURE", "RGB_TEXTURE", "NVX_TEXTURE",
    "DXT5YCOCG_TEXTURE", "DXT1_TEXTURE", "ETC2_TEXTURE", "ASTC_TEXTURE"};

static Guid s_layerGuids[LAYER_KINDS];

Guid layerGuid(int kind) {
    Guid g;
    memcpy(g.b, "MVX2", 4);
    g.b[15] = kind + 1;
    return g;
}

int layerKind(const Guid& g) {
    for (int k = 0; k < LAYER_KINDS; k++) if (layerGuid(k) == g) return k;
    return -1;
}

static const uint8_t* guidOf(int kind) { return (s_layerGuids[kind] = layerGuid(kind)).b; }

#define LAYER_GUID(Name, kind) EXPORT const uint8_t* Mvx2_BasicDataLayersGuids_Get##Name##DataLayer() { return guidOf(kind); }
LAYER_GUID(Audio, AUDIO)
LAYER_GUID(VertexPositions, VERTEX_POSITIONS)
LAYER_GUID(VertexColors, VERTEX_COLORS)
LAYER_GUID(VertexNormals, VERTEX_NORMALS)
LAYER_GUID(VertexUVs, VERTEX_UVS)
LAYER_GUID(VertexIndices, VERTEX_INDICES)
LAYER_GUID(CameraParams, CAMERA_PARAMS)
LAYER_GUID(Transform, TRANSFORM)
LAYER_GUID(SegmentInfo, SEGMENT_INFO)
LAYER_GUID(ByteArray, BYTEARRAY)
LAYER_GUID(DepthmapTexture, DEPTHMAP_TEXTURE)
LAYER_GUID(IRTexture, IR_TEXTURE)
LAYER_GUID(RGBTexture, RGB_TEXTURE)
LAYER_GUID(NVXTexture, NVX_TEXTURE)
LAYER_GUID(DXT5YCOCGTexture, DXT5YCOCG_TEXTURE)
LAYER_GUID(DXT1Texture, DXT1_TEXTURE)
LAYER_GUID(ETC2Texture, ETC2_TEXTURE)
LAYER_GUID(ASTCTexture, ASTC_TEXTURE)

EXPORT void Mvx2_Frame_Delete(void* h) { unref(as<Frame>(h)); }

// ### Mesh data ###

struct MeshData : Obj {
    std::vector<float> vertices, normals, uvs;
    std::vector<uint8_t> colors;
    std::vector<uint32_t> indices;
};

EXPORT void* Mvx2_FrameMeshExtractor_GetMeshData(void* frame) {
    Frame* f = as<Frame>(frame);
    if (!f) return nullptr;
    MeshData* m = new MeshData;
    m->vertices = values<float>(*f, VERTEX_POSITIONS);
    m->normals = values<float>(*f, VERTEX_NORMALS);
    m->uvs = values<float>(*f, VERTEX_UVS);
    m->colors = values<uint8_t>(*f, VERTEX_COLORS);
    m->indices = values<uint32_t>(*f, VERTEX_INDICES);
    return m;
}

EXPORT void Mvx2_MeshData_Delete(void* h) { unref(as<MeshData>(h)); }

template <class T> static int copyValues(void* target, const std::vector<T>& v, size_t per) {
    size_t n = v.size() / per * per;
    if (!target || !n) return 0;
    memcpy(target, v.data(), n * sizeof(T));
    return 1;
}

#define MESH_VALUES(Num, Get, Copy, member, per)                                                                 \
    EXPORT uint32_t Mvx2_MeshData_GetNum##Num(void* h) { MeshData* m = as<MeshData>(h); return m ? m->member.size() / per : 0; } \
    EXPORT const void* Mvx2_MeshData_Get##Get(void* h) {                                                        \
        MeshData* m = as<MeshData>(h);                                                                            \
        return m && !m->member.empty() ? m->member.data() : nullptr;                                             \
    }                                                                                                             \
    EXPORT int Mvx2_MeshData_Copy##Copy(void* h, void* target) { MeshData* m = as<MeshData>(h); return m && copyValues(target, m->member, per); } \
    EXPORT int Mvx2_MeshData_Copy##Copy##Raw(void* h, void* target) { return Mvx2_MeshData_Copy##Copy(h, target); }

MESH_VALUES(Vertices, Vertices, Vertices, vertices, 3)
MESH_VALUES(Normals, Normals, Normals, normals, 3)
MESH_VALUES(Colors, ColorsRGB, ColorsRGB, colors, 3)
MESH_VALUES(UVs, UVs, UVs, uvs, 2)
MESH_VALUES(Indices, Indices, Indices, indices, 1)

EXPORT int Mvx2_MeshData_CopyVerticesVec3(void* h, void* target) { return Mvx2_MeshData_CopyVertices(h, target); }
EXPORT int Mvx2_MeshData_CopyNormalsVec3(void* h, void* target) { return Mvx2_MeshData_CopyNormals(h, target); }
EXPORT int Mvx2_MeshData_CopyUVsVec2(void* h, void* target) { return Mvx2_MeshData_CopyUVs(h, target); }

EXPORT int Mvx2_MeshData_CopyColorsRGBARaw(void* h, uint8_t* target) {
    MeshData* m = as<MeshData>(h);
    size_t n = m ? m->colors.size() / 3 : 0;
    if (!target || !n) return 0;
    for (size_t i = 0; i < n; i++) {
        memcpy(target + 4 * i, &m->colors[3 * i], 3);
        target[4 * i + 3] = 255;
    }
    return 1;
}

EXPORT int Mvx2_MeshData_CopyColorsColRGBA(void* h, uint8_t* target) { return Mvx2_MeshData_CopyColorsRGBARaw(h, target); }

// min x, y, z then max x, y, z of the vertices
EXPORT int Mvx2_MeshData_CopyBoundingBoxRaw(void* h, float* target) {
    MeshData* m = as<MeshData>(h);
    if (!target || !m || m->vertices.size() < 3) return 0;
    for (int a = 0; a < 3; a++) target[a] = target[a + 3] = m->vertices[a];
    for (size_t i = 0; i + 2 < m->vertices.size(); i += 3)
        for (int a = 0; a < 3; a++) {
            target[a] = std::min(target[a], m->vertices[i + a]);
            target[a + 3] = std::max(target[a + 3], m->vertices[i + a]);
        }
    return 1;
}

EXPORT int Mvx2_MeshData_CopyBoundingBox(void* h, float* target) { return Mvx2_MeshData_CopyBoundingBoxRaw(h, target); }

// ### Frame listeners ###

struct FrameListener : Obj {
    void (*func)(void* listener, void* frame) = nullptr;
};

EXPORT void* Mvx2_FrameListenerInterop_Create() { return new FrameListener; }
EXPORT void Mvx2_FrameListenerInterop_Delete(void* h) { unref(as<FrameListener>(h)); }
EXPORT void Mvx2_FrameListenerInterop_SetFrameProcessedListenerFunc(void* h, void (*func)(void*, void*)) {
    if (FrameListener* l = as<FrameListener>(h)) l->func = func;
}

// ### Graph builder and graph ###

struct Builder : Obj {
    std::vector<Ref<Node>> nodes;
    void reset() {
        for (auto& n : nodes) n->inGraph = false;
        nodes.clear();
    }
    ~Builder() { reset(); }
};

EXPORT void* Mvx2_ManualGraphBuilder_Create() { return new Builder; }
EXPORT void Mvx2_GraphBuilder_Delete(void* h) { unref(as<Builder>(h)); }
EXPORT void Mvx2_GraphBuilder_Reset(void* h) { if (Builder* b = as<Builder>(h)) b->reset(); }

EXPORT int Mvx2_ManualGraphBuilder_AppendGraphNode(void* h, void* node) {
    Builder* b = as<Builder>(h);
    Node* n = as<Node>(node);
    if (!b || !n || n->inGraph) {
        mvxLog("the graph node is already in a graph");
        return 0;
    }
    n->inGraph = true;
    b->nodes.emplace_back(n);
    return 1;
}

EXPORT void* Mvx2_GraphBuilder_CompileGraphAndReset(void* h) {
    Builder* b = as<Builder>(h);
    if (!b) return nullptr;
    Source* source = b->nodes.empty() ? nullptr : dynamic_cast<Source*>(b->nodes[0].p);
    if (!source || !source->open()) {
        mvxLog("the graph has no source that can open its input");
        b->reset();
        return nullptr;
    }
    Graph* g = new Graph;
    g->nodes.swap(b->nodes);
    for (size_t i = 0; i < g->nodes.size(); i++) {
        g->nodes[i]->graph = g;
        g->nodes[i]->index = i;
    }
    return g;
}

EXPORT void Mvx2_Graph_Delete(void* h) { unref(as<Graph>(h)); }
EXPORT void Mvx2_GraphNode_Delete(void* h) { unref(as<Node>(h)); }

// ### Graph nodes ###

EXPORT void* Mvx2_AutoDecompressorGraphNode_Create() { return new Node; }

struct FrameAccessNode : Node {
    std::mutex m;
    Ref<Frame> recent;
    Ref<Frame> process(Ref<Frame> f) override {
        std::lock_guard<std::mutex> l(m);
        return recent = f;
    }
};

EXPORT void* Mvx2_FrameAccessGraphNode_Create() { return new FrameAccessNode; }
EXPORT void* Mvx2_FrameAccessGraphNode_GetRecentProcessedFrame(void* h) {
    FrameAccessNode* n = as<FrameAccessNode>(h);
    if (!n) return nullptr;
    std::lock_guard<std::mutex> l(n->m);
    return n->recent.give();
}

struct AsyncFrameAccessNode : Node {
    Ref<FrameListener> listener;
    Ref<Frame> process(Ref<Frame> f) override {
        if (listener && listener->func) listener->func(listener.p, f.give());
        return f;
    }
};

EXPORT void* Mvx2_AsyncFrameAccessGraphNode_Create(void* listener) {
    AsyncFrameAccessNode* n = new AsyncFrameAccessNode;
    n->listener = Ref<FrameListener>(as<FrameListener>(listener));
    return n;
}

struct BlockNode : Node {
    FrameQueue queue;
    BlockNode(uint32_t bufferSize, int fullBehaviour) : queue(bufferSize, fullBehaviour) {}
};

struct BlockFPSNode : BlockNode {
    using BlockNode::BlockNode;
    std::atomic<float> fps;
    Pacer pacer;
    Ref<Frame> process(Ref<Frame> f) override {
        float sourceFps = graph ? graph->source()->fps : 0, v = fps;
        pacer.wait(v > 0 ? v : v == -1 ? sourceFps : v == -2 ? sourceFps / 2 : v == -3 ? sourceFps * 2 : 0);
        return f;
    }
};

EXPORT void* Mvx2_BlockFPSGraphNode_Create(uint32_t bufferSize, float fps, int fullBehaviour) {
    BlockFPSNode* n = new BlockFPSNode(bufferSize, fullBehaviour);
    n->fps = fps;
    return n;
}

EXPORT void Mvx2_BlockFPSGraphNode_SetFPS(void* h, float fps) { if (BlockFPSNode* n = as<BlockFPSNode>(h)) n->fps = fps; }

EXPORT void Mvx2_BlockGraphNode_SetFullBehaviour(void* h, int fullBehaviour) { if (BlockNode* n = as<BlockNode>(h)) n->queue.setFullBehaviour(fullBehaviour); }
EXPORT uint64_t Mvx2_BlockGraphNode_GetDroppedFramesCount(void* h) { BlockNode* n = as<BlockNode>(h); return n ? n->queue.droppedCount() : 0; }
EXPORT void Mvx2_BlockGraphNode_ResetDroppedFramesCounter(void* h) { if (BlockNode* n = as<BlockNode>(h)) n->queue.resetDropped(); }

// Keeps the frames that reach it until they are pulled; a pulled frame goes on through the rest of the graph.
struct BlockManualNode : BlockNode {
    using BlockNode::BlockNode;
    Ref<Frame> process(Ref<Frame> f) override {
        std::unique_lock<std::mutex> l(queue.m);
        queue.push(l, f);
        return Ref<Frame>();
    }
    void pull() {
        Ref<Frame> f;
        {
            std::lock_guard<std::mutex> l(queue.m);
            if (queue.q.empty()) return;
            f = queue.pop();
        }
        if (graph) graph->pass(f, index + 1);
    }
};

EXPORT void* Mvx2_BlockManualGraphNode_Create(uint32_t bufferSize, int fullBehaviour) { return new BlockManualNode(bufferSize, fullBehaviour); }
EXPORT void Mvx2_BlockManualGraphNode_PullNextProcessedFrame(void* h) { if (BlockManualNode* n = as<BlockManualNode>(h)) n->pull(); }

// Adds a BYTEARRAY layer with the node's purpose to each frame, once it has data.
struct InjectDataNode : Node {
    Guid purpose;
    std::mutex m;
    bool hasData = false;
    std::vector<uint8_t> data;
    Ref<Frame> process(Ref<Frame> f) override {
        std::lock_guard<std::mutex> l(m);
        if (!hasData) return f;
        Ref<Frame> injected(new Frame(*f), false);
        injected->layers.push_back({BYTEARRAY, purpose, data});
        return injected;
    }
};

static void* createInjectDataNode(const void* purpose) {
    InjectDataNode* n = new InjectDataNode;
    n->purpose = guidAt(purpose);
    return n;
}

EXPORT void* Mvx2_InjectFileDataGraphNode_Create(const void* purpose) { return createInjectDataNode(purpose); }
EXPORT void* Mvx2_InjectMemoryDataGraphNode_Create(const void* purpose) { return createInjectDataNode(purpose); }

EXPORT void Mvx2_InjectFileDataGraphNode_SetFile(void* h, const char* path) {
    InjectDataNode* n = as<InjectDataNode>(h);
    if (!n) return;
    std::ifstream in(str(path), std::ios::binary);
    if (!in) mvxLog("can't read the file to inject: " + str(path));
    std::lock_guard<std::mutex> l(n->m);
    n->data.assign(std::istreambuf_iterator<char>(in), std::istreambuf_iterator<char>());
    n->hasData = (bool)in;
}

// data: a little-endian 64-bit length, then the bytes
EXPORT void Mvx2_InjectMemoryDataGraphNode_SetData(void* h, const uint8_t* data) {
    InjectDataNode* n = as<InjectDataNode>(h);
    if (!n || !data) return;
    uint64_t length;
    memcpy(&length, data, sizeof length);
    std::lock_guard<std::mutex> l(n->m);
    n->data.assign(data + sizeof length, data + sizeof length + length);
    n->hasData = true;
}

// ### Filter parameters ###

struct ParameterListener : Obj {
    void (*func)(void* listener, void* node, const char* name, const char* value) = nullptr;
};

EXPORT void* Mvx2_ParameterValueChangedListenerInterop_Create() { return new ParameterListener; }
EXPORT void Mvx2_ParameterValueChangedListenerInterop_Delete(void* h) { unref(as<ParameterListener>(h)); }
EXPORT void Mvx2_ParameterValueChangedListenerInterop_SetParameterValueChangedListenerFunc(void* h, void (*func)(void*, void*, const char*, const char*)) {
    if (ParameterListener* l = as<ParameterListener>(h)) l->func = func;
}

// A nil filter guid is no filter: its calls fail.
struct FilterNode : Node {
    Guid filter;
    std::mutex m;
    std::map<std::string, std::string> parameters;
    std::multimap<std::string, Ref<ParameterListener>> listeners;
};

static FilterNode* filterOf(void* h) {
    FilterNode* n = as<FilterNode>(h);
    if (n && !n->filter.nil()) return n;
    mvxLog("the graph node has no filter");
    return nullptr;
}

EXPORT void* Mvx2_SingleFilterGraphNode_Create(const void* filterGuid, int singleFilterInstance, const char* filterName) {
    FilterNode* n = new FilterNode;
    n->filter = guidAt(filterGuid);
    return n;
}

EXPORT int Mvx2_SingleFilterGraphNode_SetFilterParameterValue(void* h, const char* name, const char* value, int* success) {
    FilterNode* n = filterOf(h);
    if (!n) return 0;
    std::vector<Ref<ParameterListener>> called;
    {
        std::lock_guard<std::mutex> l(n->m);
        n->parameters[str(name)] = str(value);
        auto range = n->listeners.equal_range(str(name));
        for (auto i = range.first; i != range.second; ++i) called.push_back(i->second);
    }
    for (auto& listener : called)
        if (listener->func) listener->func(listener.p, n, name, value);
    *success = 1;
    return 1;
}

EXPORT int Mvx2_SingleFilterGraphNode_TryGetFilterParameterValue(void* h, const char* name, const char** value, int* success) {
    FilterNode* n = filterOf(h);
    if (!n) return 0;
    std::lock_guard<std::mutex> l(n->m);
    auto i = n->parameters.find(str(name));
    *success = i != n->parameters.end();
    *value = *success ? i->second.c_str() : nullptr;
    return 1;
}

EXPORT int Mvx2_SingleFilterGraphNode_RegisterParameterValueChangedListener(void* h, const char* name, void* listener, int* success) {
    FilterNode* n = filterOf(h);
    if (!n) return 0;
    ParameterListener* l = as<ParameterListener>(listener);
    *success = l != nullptr;
    std::lock_guard<std::mutex> lock(n->m);
    if (l) n->listeners.emplace(str(name), Ref<ParameterListener>(l));
    return 1;
}

EXPORT void Mvx2_SingleFilterGraphNode_UnregisterParameterValueChangedListener(void* h, const char* name, void* listener) {
    FilterNode* n = as<FilterNode>(h);
    if (!n) return;
    std::lock_guard<std::mutex> l(n->m);
    auto range = n->listeners.equal_range(str(name));
    for (auto i = range.first; i != range.second;) i = i->second.p == listener ? n->listeners.erase(i) : std::next(i);
}

EXPORT void Mvx2_SingleFilterGraphNode_UnregisterAllParameterValueChangedListeners(void* h) {
    if (FilterNode* n = as<FilterNode>(h)) {
        std::lock_guard<std::mutex> l(n->m);
        n->listeners.clear();
    }
}

// ### Renderer and input events ###

// The stand-in draws nothing: a renderer node with a renderer guid takes its calls, one with a nil guid fails them.
struct RendererNode : Node {
    Guid renderer;
};

EXPORT void* Mvx2_RendererGraphNode_Create(const void* rendererGuid) {
    RendererNode* n = new RendererNode;
    n->renderer = guidAt(rendererGuid);
    return n;
}

static bool isRenderer(void* h) { RendererNode* n = as<RendererNode>(h); return n && !n->renderer.nil(); }

EXPORT int Mvx2_RendererGraphNode_Render(void* h, int32_t width, int32_t height, int reinit, int32_t fbo) { return isRenderer(h); }
EXPORT int Mvx2_RendererGraphNode_DestroyRenderer(void* h) { return isRenderer(h); }

enum { KEY_DOWN, KEY_UP, MOUSE_DOWN, MOUSE_UP, MOUSE_DOUBLE_CLICK, MOUSE_MOVE, MOUSE_WHEEL };

struct InputEvent : Obj {
    int type, key = 0, button = 0, x = 0, y = 0;
    float delta = 0;
};

EXPORT int Mvx2_RendererGraphNode_HandleInputEvent(void* h, void* evt) { return isRenderer(h) && as<InputEvent>(evt); }
EXPORT void Mvx2_InputEvent_Delete(void* h) { unref(as<InputEvent>(h)); }

static InputEvent* inputEvent(int type, int key, int button, int x, int y, float delta) {
    InputEvent* e = new InputEvent;
    e->type = type;
    e->key = key;
    e->button = button;
    e->x = x;
    e->y = y;
    e->delta = delta;
    return e;
}

EXPORT void* Mvx2_KeyDownEvent_Create(int key) { return inputEvent(KEY_DOWN, key, 0, 0, 0, 0); }
EXPORT void* Mvx2_KeyUpEvent_Create(int key) { return inputEvent(KEY_UP, key, 0, 0, 0, 0); }
EXPORT void* Mvx2_MouseDownEvent_Create(int button, int x, int y) { return inputEvent(MOUSE_DOWN, 0, button, x, y, 0); }
EXPORT void* Mvx2_MouseUpEvent_Create(int button, int x, int y) { return inputEvent(MOUSE_UP, 0, button, x, y, 0); }
EXPORT void* Mvx2_MouseDoubleClickEvent_Create(int button, int x, int y) { return inputEvent(MOUSE_DOUBLE_CLICK, 0, button, x, y, 0); }
EXPORT void* Mvx2_MouseMoveEvent_Create(int x, int y) { return inputEvent(MOUSE_MOVE, 0, 0, x, y, 0); }
EXPORT void* Mvx2_MouseWheelEvent_Create(float delta, int x, int y) { return inputEvent(MOUSE_WHEEL, 0, 0, x, y, delta); }

// ### Graph runners ###

enum { FORWARD_ONCE, FORWARD_LOOP, BACKWARD_ONCE, BACKWARD_LOOP, PINGPONG, PINGPONG_INVERSE, REALTIME = 255 };

// The number of the k-th frame to process of n in a playback mode, or -1 past the end.
static int64_t frameAt(int mode, uint64_t n, uint64_t k) {
    if (n == 0) return -1;
    switch (mode) {
    case FORWARD_ONCE: case REALTIME: return k < n ? (int64_t)k : -1;
    case FORWARD_LOOP: return k % n;
    case BACKWARD_ONCE: return k < n ? (int64_t)(n - 1 - k) : -1;
    case BACKWARD_LOOP: return n - 1 - k % n;
    case PINGPONG: case PINGPONG_INVERSE: {
        uint64_t period = n > 1 ? 2 * n - 2 : 1, i = k % period;
        if (i >= n) i = period - i;
        return mode == PINGPONG ? i : n - 1 - i;
    }
    }
    return -1;
}

struct Runner : Obj {
    Ref<Graph> graph;
    std::mutex m;
    int mode = FORWARD_ONCE;
    uint64_t position = 0;
    Pacer pacer;
    Source* source() { return graph->source(); }
    bool run(uint32_t frameId) {
        Ref<Frame> f = source()->get(frameId);
        if (!f) return false;
        graph->pass(f, 1);
        return true;
    }
    bool step() {
        int64_t frameId;
        {
            std::lock_guard<std::mutex> l(m);
            frameId = frameAt(mode, source()->count(), position);
            if (frameId < 0) return false;
            position++;
        }
        if (mode == REALTIME) pacer.wait(source()->fps);
        return run(frameId);
    }
    void seek(uint32_t frameId) {
        std::lock_guard<std::mutex> l(m);
        bool reversed = mode == BACKWARD_ONCE || mode == BACKWARD_LOOP || mode == PINGPONG_INVERSE;
        position = reversed ? source()->count() - 1 - frameId : frameId;
    }
};

template <class R> static void* createRunner(void* graph) {
    Graph* g = as<Graph>(graph);
    if (!g) return nullptr;
    R* r = new R;
    r->graph = Ref<Graph>(g);
    return r;
}

EXPORT void Mvx2_GraphRunner_Delete(void* h) { unref(as<Runner>(h)); }

EXPORT void* Mvx2_ManualSequentialGraphRunner_Create(void* graph) { return createRunner<Runner>(graph); }
EXPORT int Mvx2_ManualSequentialGraphRunner_RestartWithPlaybackMode(void* h, int mode) {
    Runner* r = as<Runner>(h);
    if (!r) return 0;
    std::lock_guard<std::mutex> l(r->m);
    r->mode = mode;
    r->position = 0;
    return 1;
}
EXPORT int Mvx2_ManualSequentialGraphRunner_ProcessNextFrame(void* h) { Runner* r = as<Runner>(h); return r && r->step(); }
EXPORT void Mvx2_ManualSequentialGraphRunner_SeekFrame(void* h, uint32_t frameId) { if (Runner* r = as<Runner>(h)) r->seek(frameId); }

EXPORT void* Mvx2_RandomAccessGraphRunner_Create(void* graph) { return createRunner<Runner>(graph); }
EXPORT int Mvx2_RandomAccessGraphRunner_ProcessFrame(void* h, uint32_t frameId) {
    Runner* r = as<Runner>(h);
    return r && frameId < r->source()->count() && r->run(frameId);
}

enum { STOPPED, PAUSED, PLAYING };

// Plays on its own thread until the end of its playback mode or a stop.
struct AutoRunner : Runner {
    std::thread thread;
    std::condition_variable cv;
    int state = STOPPED;
    bool stopping = false;
    void play() {
        while (true) {
            {
                std::unique_lock<std::mutex> l(m);
                cv.wait(l, [&] { return state != PAUSED || stopping; });
                if (stopping) break;
            }
            if (!step()) break;
        }
        std::lock_guard<std::mutex> l(m);
        state = STOPPED;
        cv.notify_all();
    }
    // Closing the block nodes' queues wakes the runner's thread when it waits for room in one.
    void closeBlockNodes(bool closed) {
        for (auto& n : graph->nodes)
            if (BlockNode* b = dynamic_cast<BlockNode*>(n.p)) {
                if (closed) b->queue.close();
                else b->queue.reopen();
            }
    }
    bool stop() {
        bool wasPlaying;
        {
            std::lock_guard<std::mutex> l(m);
            wasPlaying = state != STOPPED;
            stopping = true;
        }
        cv.notify_all();
        closeBlockNodes(true);
        if (thread.joinable()) {
            if (thread.get_id() == std::this_thread::get_id()) thread.detach();
            else thread.join();
        }
        closeBlockNodes(false);
        return wasPlaying;
    }
    bool setState(int from, int to) {
        std::lock_guard<std::mutex> l(m);
        if (state != from) return false;
        state = to;
        cv.notify_all();
        return true;
    }
    ~AutoRunner() { stop(); }
};

EXPORT void* Mvx2_AutoSequentialGraphRunner_Create(void* graph) { return createRunner<AutoRunner>(graph); }

EXPORT int Mvx2_AutoSequentialGraphRunner_Play(void* h, int mode, int blockUntilStopped) {
    AutoRunner* r = as<AutoRunner>(h);
    if (!r) return 0;
    r->stop();
    r->mode = mode;
    r->position = 0;
    r->stopping = false;
    r->state = PLAYING;
    r->thread = std::thread(&AutoRunner::play, r);
    if (blockUntilStopped) {  // until the end or a Stop from another thread, which joins the thread
        std::unique_lock<std::mutex> l(r->m);
        r->cv.wait(l, [&] { return r->state == STOPPED; });
    }
    return 1;
}

EXPORT int Mvx2_AutoSequentialGraphRunner_Stop(void* h) { AutoRunner* r = as<AutoRunner>(h); return r && r->stop(); }
EXPORT int Mvx2_AutoSequentialGraphRunner_Pause(void* h) { AutoRunner* r = as<AutoRunner>(h); return r && r->setState(PLAYING, PAUSED); }
EXPORT int Mvx2_AutoSequentialGraphRunner_Resume(void* h) { AutoRunner* r = as<AutoRunner>(h); return r && r->setState(PAUSED, PLAYING); }
EXPORT int Mvx2_AutoSequentialGraphRunner_GetPlaybackState(void* h) {
    AutoRunner* r = as<AutoRunner>(h);
    if (!r) return STOPPED;
    std::lock_guard<std::mutex> l(r->m);
    return r->state;
}
EXPORT void Mvx2_AutoSequentialGraphRunner_SeekFrame(void* h, uint32_t frameId) { if (AutoRunner* r = as<AutoRunner>(h)) r->seek(frameId); }

// ### Source info ###

struct SourceInfo : Obj {
    uint32_t frameCount;
    float fps;
    std::vector<Ref<Frame>> frames;
};

EXPORT void* Mvx2_GraphRunner_GetSourceInfo(void* h) {
    Runner* r = as<Runner>(h);
    if (!r) return nullptr;
    SourceInfo* info = new SourceInfo;
    info->frameCount = r->source()->count();
    info->fps = r->source()->fps;
    info->frames = r->source()->frames;
    return info;
}

EXPORT void Mvx2_SourceInfo_Delete(void* h) { unref(as<SourceInfo>(h)); }
EXPORT uint32_t Mvx2_SourceInfo_GetNumFrames(void* h) { SourceInfo* i = as<SourceInfo>(h); return i ? i->frameCount : 0; }
EXPORT float Mvx2_SourceInfo_GetFPS(void* h) { SourceInfo* i = as<SourceInfo>(h); return i ? i->fps : 0; }

// A nil purpose matches any purpose.
EXPORT int Mvx2_SourceInfo_ContainsDataLayer(void* h, const void* layer, const void* purpose, int checkCompressedDataLayersToo) {
    SourceInfo* info = as<SourceInfo>(h);
    int kind = layerKind(guidAt(layer));
    Guid p = guidAt(purpose);
    if (!info) return 0;
    for (auto& f : info->frames)
        for (auto& l : f->layers)
            if (l.kind == kind && (p.nil() || l.purpose == p)) return 1;
    return 0;
}

// ### Plugins ###

EXPORT void Mvx2_PluginsLoader_LoadPlugin(const char* path) {
    if (dlopen(str(path).c_str(), RTLD_NOW)) mvxLog("loaded plugin " + str(path));
    else mvxLog("failed to load plugin " + str(path) + ": " + dlerror());
}

EXPORT void Mvx2_PluginsLoader_LoadPluginsInFolder(const char* folder, int checkCacheFile, int storeCacheFile, int checkSubfolders) {
    namespace fs = std::filesystem;
    std::error_code error;
    for (auto& entry : fs::directory_iterator(str(folder), error)) {
        if (entry.is_directory() && checkSubfolders)
            Mvx2_PluginsLoader_LoadPluginsInFolder(entry.path().c_str(), checkCacheFile, storeCacheFile, checkSubfolders);
        else if (entry.is_regular_file() && entry.path().extension() == ".so")
            Mvx2_PluginsLoader_LoadPlugin(entry.path().c_str());
    }
    if (error) mvxLog("can't read the plugins folder " + str(folder));
}

// ### Utilities ###

EXPORT void* Mvx2_Utils_GetMVXLoggerInstance() { return s_logger.load(); }
EXPORT void Mvx2_Utils_SetMVXLoggerInstance(void* logger) { if (logger) s_logger = static_cast<Logger*>(logger); }
EXPORT void Mvx2_Utils_ResetMVXLoggerInstance() { s_logger = &s_defaultLogger; }

// The stand-in knows no guid aliases: one empty database.
struct GuidAliasDatabase {};
static GuidAliasDatabase s_guidAliasDatabase;

EXPORT void* Mvx2_Utils_GetMVXGuidAliasDatabase() { return &s_guidAliasDatabase; }

static const std::string& exePath() {
    static const std::string path = std::filesystem::read_symlink("/proc/self/exe").string();
    return path;
}

EXPORT const char* Mvx2_Utils_GetAppExeFilePath() { return exePath().c_str(); }
EXPORT const char* Mvx2_Utils_GetAppExeDirectory() {
    static const std::string directory = std::filesystem::path(exePath()).parent_path().string();
    return directory.c_str();
}
