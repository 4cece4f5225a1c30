-- ValtaTor schema (PostgreSQL 15); safe to run again.
CREATE SEQUENCE IF NOT EXISTS verzija_seq;

CREATE OR REPLACE FUNCTION postavi_verziju() RETURNS trigger AS $$
BEGIN
    NEW.verzija := nextval('verzija_seq');
    RETURN NEW;
END $$ LANGUAGE plpgsql;

CREATE TABLE IF NOT EXISTS porudzbine (
    pid serial PRIMARY KEY,
    broj varchar(30) NOT NULL,
    datum date NOT NULL DEFAULT current_date,
    verzija bigint);

CREATE TABLE IF NOT EXISTS porudzbine_hederi (
    hpid serial PRIMARY KEY,
    pid int NOT NULL REFERENCES porudzbine ON DELETE CASCADE,
    stanica varchar(50) NOT NULL,
    verzija bigint);

CREATE TABLE IF NOT EXISTS porudzbine_linije (
    paid serial PRIMARY KEY,
    hpid int NOT NULL REFERENCES porudzbine_hederi ON DELETE CASCADE,
    artikal varchar(50) NOT NULL,
    kolicina numeric(12,3) NOT NULL,
    neto_masa numeric(12,3) NOT NULL,
    verzija bigint);

-- paid NULL: a manual task, tied to no order line.
CREATE TABLE IF NOT EXISTS porudzbine_zadaci (
    zpaid serial PRIMARY KEY,
    hpid int NOT NULL REFERENCES porudzbine_hederi ON DELETE CASCADE,
    paid int,
    artikal varchar(50) NOT NULL,
    kolicina numeric(12,3) NOT NULL,
    neto_masa numeric(12,3) NOT NULL,
    slot varchar(10),
    status smallint NOT NULL DEFAULT 1,
    verzija bigint);

CREATE OR REPLACE TRIGGER porudzbine_verzija BEFORE INSERT OR UPDATE ON porudzbine FOR EACH ROW EXECUTE FUNCTION postavi_verziju();
CREATE OR REPLACE TRIGGER porudzbine_hederi_verzija BEFORE INSERT OR UPDATE ON porudzbine_hederi FOR EACH ROW EXECUTE FUNCTION postavi_verziju();
CREATE OR REPLACE TRIGGER porudzbine_linije_verzija BEFORE INSERT OR UPDATE ON porudzbine_linije FOR EACH ROW EXECUTE FUNCTION postavi_verziju();
CREATE OR REPLACE TRIGGER porudzbine_zadaci_verzija BEFORE INSERT OR UPDATE ON porudzbine_zadaci FOR EACH ROW EXECUTE FUNCTION postavi_verziju();

CREATE OR REPLACE VIEW msw_vw_zadacikomplet AS
SELECT z.zpaid, p.broj, h.stanica, z.artikal, z.kolicina, z.neto_masa, z.slot, z.status, z.paid IS NULL AS rucni
FROM porudzbine_zadaci z
JOIN porudzbine_hederi h ON h.hpid = z.hpid
JOIN porudzbine p ON p.pid = h.pid;

CREATE TABLE IF NOT EXISTS pikeri (
    id serial PRIMARY KEY,
    ime varchar(50) NOT NULL);

CREATE TABLE IF NOT EXISTS pikeri_log (
    id serial PRIMARY KEY,
    piker_id int NOT NULL REFERENCES pikeri ON DELETE CASCADE,
    stanje varchar(50) NOT NULL,
    vreme timestamp NOT NULL DEFAULT now());
